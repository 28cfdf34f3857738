/*
 * Spins the combo widget's rings. The middle and inner rings turn endlessly in opposite directions
 * at slightly different speeds, and UpdateCounter gives the outer ring an elastic, nearly full
 * turn on each combo step.
 */
using UnityEngine;
using Holoville.HOTween;

public class ComboCounterSpinner : MonoBehaviour {
	public UISprite outerRing;
	public UISprite innerRing;
	public UISprite middleRing;

	// Use this for initialization
	void Start () {
		HOTween.To (middleRing.transform, 1.5f, 
		            new TweenParms ().Prop ("localRotation", new Vector3 (0f, 0f, -360f), true).Loops (-1)
		            .Ease (EaseType.Linear));
		
		HOTween.To (innerRing.transform, 1.4f, 
		            new TweenParms ().Prop ("localRotation", new Vector3 (0f, 0f, 360f), true).Loops (-1)
		            .Ease (EaseType.Linear));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateCounter() {
		// The -359 degree relative rotation stops one degree short of a full turn.
		HOTween.To(outerRing.transform, 0.9f, 
		           new TweenParms().Prop("localRotation", new Vector3(0f, 0f, -359f), true).Ease(EaseType.EaseOutElastic));
	}
}
