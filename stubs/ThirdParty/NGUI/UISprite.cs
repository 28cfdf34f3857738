// Stands in for NGUI's UISprite (2.x): shows one named sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = (value == null) ? "" : value; }
	}

	/// <summary>Scales the widget to the sprite's size in the atlas (when the atlas knows the sprite).</summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = (mAtlas != null) ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp != null)
			transform.localScale = new Vector3(sp.outer.width, sp.outer.height, 1f);
		base.MakePixelPerfect();
	}
}
