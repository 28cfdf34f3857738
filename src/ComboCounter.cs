/*
 * Shows an animated combo count and bonus percentage. IncrementCounter records hits, and each
 * display step animates one count higher. The scale sequence's completion callback calls
 * TryStartTweening again, so hits that arrive mid-animation are played back one step at a time
 * until the display catches up with totalCombo. ResetCounter hides the widget and sets the
 * baseline.
 */
using UnityEngine;
using Holoville.HOTween;
using EvbeDor;

public class ComboCounter : MonoBehaviour {
	public UILabel countLabel;
	public UILabel bonusLabel;
	public int _perComboBonus;
	public GameObject countPrefab = null;
	public GameObject pathObject = null;

	private GameObject countObject = null;
	/// <summary>
	/// Bonus percentage at combo 1; each further combo adds _perComboBonus, so with 10 per combo,
	/// combo 3 shows 120%.
	/// </summary>
	private int bonusStart = 100;
	/// <summary>
	/// Highest count shown so far, while totalCombo counts hits recorded; the gap between them is
	/// the queue of steps still to animate.
	/// </summary>
	private int currentCombo;
	private int totalCombo = 0;
	
	private string[] sfxComboCount = new string[]{
		"SFX_COMBO_1",
		"SFX_COMBO_2",
		"SFX_COMBO_3",
		"SFX_COMBO_4",
		"SFX_COMBO_5",
		"SFX_COMBO_6",
		"SFX_COMBO_7",
		"SFX_COMBO_8",
		"SFX_COMBO_9",
		"SFX_COMBO_10"
	};
	
	private Tweener tweener = null;
	private Sequence sequence = null;
	private Sequence percentUpSequence = null;

	public ComboCounterSpinner spinner;

	public bool debugStartTweening = false;
	public int tweenDebug = 0;

	// Use this for initialization
	void Start () {
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ResetCounter() {
		gameObject.SetActive(false);
		// Starts at 1 so the second hit is the first one displayed, as 2.
		currentCombo = 1;
		totalCombo = 0;
		countLabel.text = currentCombo.ToString();
	}

	public void IncrementCounter() {
		totalCombo++;
		TryStartTweening();
	}

	void OnCompleteTween() {
		TryStartTweening ();
	}

	void TryStartTweening() {
		// Returns while a step is still animating; OnCompleteTween retries once it ends.
		if(sequence != null && !sequence.isComplete) {
			return;
		}
		// Returns on the first hit (totalCombo below 2) and once the display has caught up.
		if(totalCombo < 2 || currentCombo >= totalCombo) {
			return;
		}
		gameObject.SetActive(true);
		currentCombo++;
		// Count 2 plays index 1, SFX_COMBO_2. From count 10 on, the last entry is reused, so the
		// index never passes the array.
		if(currentCombo < sfxComboCount.Length) {
			EvbeDor.Service.Get<SoundService>().PlayOnUpdate(sfxComboCount[currentCombo - 1]);
		} else {
			EvbeDor.Service.Get<SoundService>().PlayOnUpdate(sfxComboCount[sfxComboCount.Length - 1]);
		}
		int bonusValue = bonusStart + _perComboBonus * (currentCombo - 1); 
		
		countLabel.text = currentCombo.ToString();
		float tweenDuration = 0.4f;
		// place the count label to the left of the bonus label
		float halfCountWidth = countLabel.relativeSize.x * countLabel.transform.localScale.x * 0.5f;

		// The count sits left of the bonus label: half its scaled width plus a 7.5 gap from the
		// bonus label's x.
		countLabel.transform.localPosition = new Vector3(bonusLabel.transform.localPosition.x - halfCountWidth - 7.5f,
		                                                 countLabel.transform.localPosition.y,
		                                                 countLabel.transform.localPosition.z);
		Vector3 countScaleRef = countLabel.transform.localScale;
		Color countColor = new Color(countLabel.color.r, countLabel.color.g, countLabel.color.b, 1f);

		// The count starts at double size and transparent, then fades in over 0.4 s. Separately,
		// the sequence shrinks it back in 0.4 s and bumps it to 1.125× and back in 0.05 s each,
		// 0.5 s in all.
		countLabel.transform.localScale = countLabel.transform.localScale * 2f;
		countLabel.color = new Color(countLabel.color.r, countLabel.color.g, countLabel.color.b, 0f);
		HOTween.To(countLabel, tweenDuration, 
			new TweenParms().Prop("color", new PlugColor(countColor)).Ease(EaseType.EaseOutSine));

		sequence = new Sequence(new SequenceParms()
		                        .OnComplete(OnCompleteTween));
		
		sequence.Append(HOTween.To(countLabel.transform, tweenDuration, 
			new TweenParms().Prop("localScale", countScaleRef).Ease(EaseType.EaseInExpo)));
		sequence.Append(HOTween.To(countLabel.transform, 0.05f, 
			new TweenParms().Prop("localScale", countScaleRef * 1.125f).Ease(EaseType.EaseInExpo)));
		sequence.Append(HOTween.To(countLabel.transform, 0.05f, 
			new TweenParms().Prop("localScale", countScaleRef).Ease(EaseType.EaseOutExpo)));
		
		sequence.Play();
		
		Vector3 positionRef = bonusLabel.transform.localPosition;
		Color color = new Color(bonusLabel.color.r, bonusLabel.color.g, bonusLabel.color.b, 1f);
		
		// The bonus label drops 30 units and fades in while rising back. Any earlier rise sequence
		// is killed so that two never drive the position at once.
		bonusLabel.transform.localPosition -= new Vector3(0f, 30f, 0f);
		bonusLabel.color = new Color(bonusLabel.color.r, bonusLabel.color.g, bonusLabel.color.b, 0f);
		bonusLabel.text = bonusValue.ToString() + "%";
		
		HOTween.To(bonusLabel, tweenDuration,
		           new TweenParms().Prop("color", new PlugColor(color)).Ease(EaseType.EaseInCubic));
		
		if(percentUpSequence != null) {
			percentUpSequence.Kill();
		}
		percentUpSequence = new Sequence();
		percentUpSequence.Append(HOTween.To (bonusLabel.transform, tweenDuration, 
		                                     new TweenParms().Prop ("localPosition", positionRef).Ease (EaseType.EaseInSine)));
		percentUpSequence.Play();

		if(spinner) {
			spinner.UpdateCounter();
		}
	}

}
