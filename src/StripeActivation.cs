// The beam of a striped gem: shoots from the gem to both ends of its row or column, then goes away.
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// beams holds the left, right, top and bottom beam; Init sends each beam whose end is given to that
/// end gem and hides the others. The effect destroys itself after duration.
/// </summary>
public class StripeActivation : MonoBehaviour
{
	public Transform[] beams = new Transform[4];
	public float duration = 0.3f;

	public void Init(GameObject left, GameObject right, GameObject top, GameObject bottom)
	{
		GameObject[] ends = new GameObject[] { left, right, top, bottom };
		for (int i = 0; i < ends.Length && i < beams.Length; ++i)
		{
			if (beams[i] == null)
			{
				continue;
			}
			if (ends[i] == null)
			{
				beams[i].gameObject.SetActive(false);
				continue;
			}
			HOTween.To(beams[i], duration, new TweenParms().Prop("position", ends[i].transform.position).Ease(EaseType.EaseOutQuart));
		}
		Destroy(gameObject, duration + 0.1f);
	}
}
