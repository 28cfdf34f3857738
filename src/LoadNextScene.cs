using UnityEngine;

using EvbeDor;
using UnityExtensions;
public class LoadNextScene : MonoBehaviour {
	private bool isNextSceneLoad = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
		// Waits until no scene is loading, then tells SceneService once. The flag stops the call
		// from repeating every frame.
		if (!isNextSceneLoad && !GameStatus.LoadingScene)
		{
			SceneService sceneService = Service.Get<SceneService>();
	        sceneService.OnTransitionSceneFinished();
			isNextSceneLoad = true;
		}
	}
}
