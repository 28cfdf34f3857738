/*
 * Keeps this component alive across scene loads by calling DontDestroyOnLoad in Awake.
 */
using UnityEngine;

public class DontDestory : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}
}
