/*
 * Sets the DoPunch bool when a collider leaves this trigger and clears it once layer 0 reaches the
 * Base Layer.Hit state, so each exit requests one punch.
 */
using UnityEngine;

public class Punch : MonoBehaviour {

	Animator anim;
	int hitState;
	int doPunchBool;
	
	void Awake ()
	{
		anim = GetComponent<Animator>();
		hitState = Animator.StringToHash("Base Layer.Hit");
		doPunchBool = Animator.StringToHash("DoPunch");		
	}
	
	void OnTriggerExit (Collider other) {
	anim.SetBool (doPunchBool, true);
	}
	void Update () {
		if(anim.GetCurrentAnimatorStateInfo(0).nameHash == hitState)
		{
			anim.SetBool(doPunchBool, false);
		}
	}
}
