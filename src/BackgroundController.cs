/*
 * Lets inspector flags drive the battle background. Restart resets it and starts the turning walk,
 * ContinueWalking only resumes the walk, and each flag clears itself after one frame.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
	public bool ContinueWalking = false;

	public BattleBackground _bg;
	public bool Restart = true;
	
	void Start()
	{
	}
	
	void Update()
	{
		if (Restart)
		{
			Restart = false;
			_bg.ResetBackgroundV2();
			_bg.StartMovingWithTurns();
		}
		
		if (ContinueWalking)
		{
			ContinueWalking = false;
			_bg.StartMovingWithTurns();
		}
	}
}
