// Stands in for NGUI's UITexture (2.x): draws a whole texture (or its uvRect part) through a material.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Material mMat;
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>Setting a material drops a texture set directly, so the material's texture shows.</summary>
	public Material material
	{
		get { return mMat; }
		set { mMat = value; mTexture = null; }
	}

	public Texture mainTexture
	{
		get { return (mTexture != null) ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { mTexture = value; }
	}

	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	/// <summary>Scales the widget to the shown part of the texture in pixels.</summary>
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
			transform.localScale = new Vector3(Mathf.Round(tex.width * mRect.width), Mathf.Round(tex.height * mRect.height), 1f);
		base.MakePixelPerfect();
	}
}
