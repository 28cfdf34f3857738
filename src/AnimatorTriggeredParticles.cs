/*
 * Spawns particle prefabs when the Animator's layer-0 state changes into a configured state. Awake
 * turns each entry's stateTrigger into stateInHash. Each frame, Update compares those hashes with
 * the current state hash. It spawns the prefab of every matching entry under that entry's
 * FXParent, but only on the frame the state changes. SetDirty makes the next Update treat the
 * current state as new.
 */
using UnityEngine;

public class AnimatorTriggeredParticles : MonoBehaviour {

	[System.Serializable]
	public class TriggeredFX
	{
		public string stateTrigger;
		public GameObject particlePrefab;
		public Transform FXParent;
		public int stateInHash;
	}

	public TriggeredFX[] triggeredFXs;

	Animator anim;
	int currentState;
	int oldState;

	// Use this for initialization
	void Awake ()
	{
		anim = gameObject.GetComponent<Animator>();
		
		if(anim == null)
		{
			Destroy(this);
			return;
		}
		
		foreach(TriggeredFX fx in triggeredFXs)
		{
			if(fx != null)
			{
				// This overwrites any inspector value of stateInHash. stateTrigger must hash to
				// the same value the Animator reports as the state's nameHash.
				fx.stateInHash = Animator.StringToHash(fx.stateTrigger);
			}
		}
	}

	void Start () {
		oldState = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		oldState = currentState;
		AnimatorStateInfo currentBaseState = anim.GetCurrentAnimatorStateInfo (0);
		currentState = currentBaseState.nameHash;
		if (oldState != currentState)
		{
			foreach(TriggeredFX fx in triggeredFXs)
			{
				if(fx != null && fx.stateInHash == currentState)
				{
					// Spawn FX
					GameObject p = Instantiate(fx.particlePrefab) as GameObject;

					// Setting the parent keeps the world transform, which rewrites the local
					// values. They are saved here and restored after parenting, so the prefab
					// keeps its own local scale and rotation.
					Vector3 localScale = p.transform.localScale;
					Quaternion localRot = p.transform.localRotation;

					p.transform.parent = fx.FXParent;
					p.transform.localPosition = Vector3.zero;

					p.transform.localScale = localScale;
					p.transform.localRotation = localRot;
				}
			}
		}
	}

	public void SetDirty()
	{
		// The next Update copies 0 into oldState, so any nonzero current state hash differs from
		// it and that state's effects spawn again.
		currentState = 0;
	}
}
