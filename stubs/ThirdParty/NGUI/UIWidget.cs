// Stands in for NGUI's UIWidget (2.x): the base of every drawn element; its size is transform.localScale times relativeSize.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	/// <summary>Size of the widget in its own space before transform.localScale applies.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Where the pivot sits inside the widget: 0 is left/bottom, 1 is right/top.</summary>
	internal Vector2 pivotFraction
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>The widget's rectangle in its own space (before scale): min and max corners.</summary>
	internal void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		Vector2 size = relativeSize;
		Vector2 f = pivotFraction;
		min = new Vector2(-f.x * size.x, -f.y * size.y);
		max = new Vector2(min.x + size.x, min.y + size.y);
	}

	/// <summary>Rounds position and scale to whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
		Vector3 s = t.localScale;
		t.localScale = new Vector3(Mathf.Round(s.x), Mathf.Round(s.y), 1f);
	}
}
