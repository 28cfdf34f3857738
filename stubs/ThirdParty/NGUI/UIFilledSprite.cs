// Stands in for NGUI's UIFilledSprite (2.x): a sprite drawn only up to fillAmount (0 to 1).
using UnityEngine;

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
