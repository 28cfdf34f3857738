// Stands in for NGUI's UILabel (2.x): holds its text; its size is the printed size in ems, times transform.localScale.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] int mMaxLineCount = 0;

	public UIFont font
	{
		get { if (mFont == null) mFont = UIFont.defaultFont; return mFont; }
		set { mFont = value; }
	}

	public string text
	{
		get { return mText; }
		set { mText = (value == null) ? "" : value; }
	}

	/// <summary>Width in pixels at which lines wrap; 0 means no wrapping.</summary>
	public int lineWidth { get { return mMaxLineWidth; } set { mMaxLineWidth = value; } }

	/// <summary>Lines kept after wrapping; 0 means all.</summary>
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }

	/// <summary>The text as shown: wrapped to lineWidth and cut to maxLineCount.</summary>
	public string processedText
	{
		get
		{
			float scale = Mathf.Abs(transform.localScale.x);
			float width = (mMaxLineWidth > 0 && scale > 0f) ? mMaxLineWidth / scale : 0f;
			return font.WrapText(mText, width, mMaxLineCount);
		}
	}

	public override Vector2 relativeSize
	{
		get
		{
			if (string.IsNullOrEmpty(mText)) return Vector2.one;
			return font.CalculatePrintedSize(processedText, true, UIFont.SymbolStyle.None);
		}
	}
}
