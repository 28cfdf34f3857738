/*
 * Animates two streak textures in an endless sequence: each slides 450 units right over 0.65 s,
 * then snaps back with a zero-length tween, first one and then the other. EnableStreaks shows and
 * plays them or pauses and hides them.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;


public class SkillGenericCastBg : MonoBehaviour {

	public UISpriteAnimation castBG;
	public  UITexture slidingTexture1;
	public  UITexture slidingTexture2;

	Sequence streak1;

	// Use this for initialization
	void Start () {
	
		streak1 = new Sequence(new SequenceParms());
			// Targets use the localPosition read when Start runs, so the textures must sit at
			// their rest positions then.
			streak1.Append(HOTween.To(slidingTexture1.transform, 0.65f, new TweenParms().Prop("localPosition", slidingTexture1.transform.localPosition + new Vector3(450,0,0))));
			streak1.Append(HOTween.To(slidingTexture1.transform, 0.0f, new TweenParms().Prop("localPosition", slidingTexture1.transform.localPosition)));
			streak1.loops = -1;
			
			streak1.Append(HOTween.To(slidingTexture2.transform, 0.65f, new TweenParms().Prop("localPosition", slidingTexture2.transform.localPosition + new Vector3(450,0,0))));
			streak1.Append(HOTween.To(slidingTexture2.transform, 0.0f, new TweenParms().Prop("localPosition", slidingTexture2.transform.localPosition)));

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Needs Start to have built streak1 first; pausing keeps its place, so enabling again resumes
	/// there.
	/// </summary>
	public void EnableStreaks(bool toEnable)
	{
			if (toEnable)
			{
				slidingTexture1.gameObject.SetActive(true);
			    slidingTexture2.gameObject.SetActive(true);
				
				streak1.Play();
			}
			else 
			{
				streak1.Pause();
				slidingTexture1.gameObject.SetActive(false);
			    slidingTexture2.gameObject.SetActive(false);

			}
	}
	
}
