// Stands in for NGUI's UISpriteAnimation (2.x): plays, on the sprite beside it, the atlas sprites whose names
// start with namePrefix (in name order) at framesPerSecond.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] int mFPS = 30;
	[SerializeField] string mPrefix = "";
	[SerializeField] bool mLoop = true;

	UISprite mSprite;
	List<string> mSpriteNames;
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;

	public int frames { get { Rebuild(); return mSpriteNames.Count; } }

	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

	public string namePrefix
	{
		get { return mPrefix; }
		set { if (mPrefix != value) { mPrefix = value; mSpriteNames = null; } }
	}

	public bool loop { get { return mLoop; } set { mLoop = value; } }

	public bool isPlaying { get { return mActive; } }

	void Rebuild()
	{
		if (mSpriteNames != null) return;
		mSpriteNames = new List<string>();
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UIAtlas.Sprite s in mSprite.atlas.spriteList)
			if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix)) mSpriteNames.Add(s.name);
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	void Update()
	{
		if (!mActive || mFPS <= 0) return;
		Rebuild();
		if (mSpriteNames.Count < 2) return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		bool changed = false;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			changed = true;
			if (++mIndex >= mSpriteNames.Count)
			{
				if (mLoop) mIndex = 0;
				else { mIndex = mSpriteNames.Count - 1; mActive = false; }
			}
		}
		if (changed) ShowFrame();
	}

	void ShowFrame()
	{
		if (mSprite == null || mIndex >= mSpriteNames.Count) return;
		mSprite.spriteName = mSpriteNames[mIndex];
		mSprite.MakePixelPerfect();
	}

	/// <summary>Starts over from the first frame (of the current prefix).</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		Rebuild();
		ShowFrame();
	}
}
