// Stands in for NGUI's UIButton (2.x): tints its target widget for the default, hover, pressed and disabled
// states; it is enabled while its collider is (colours change at once here, with no fade).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public Color disabledColor = Color.grey;

	Color mColor = Color.white;
	bool mInit = false;
	bool mEnabled = true;

	/// <summary>The colour shown at rest; at first the target widget's own colour.</summary>
	public Color defaultColor
	{
		get { Init(); return mColor; }
		set { Init(); mColor = value; }
	}

	/// <summary>Follows the collider (a disabled button takes no touches); kept here when there is none.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return (col != null) ? col.enabled : mEnabled;
		}
		set
		{
			if (isEnabled == value) return;
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			UpdateColor(value, false);
		}
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = Target();
		if (w != null) mColor = w.color;
	}

	UIWidget Target()
	{
		GameObject go = (tweenTarget != null) ? tweenTarget : gameObject;
		UIWidget w = go.GetComponent<UIWidget>();
		return (w != null) ? w : go.GetComponentInChildren<UIWidget>();
	}

	void SetColor(Color c)
	{
		UIWidget w = Target();
		if (w != null) w.color = c;
	}

	/// <summary>Shows the default colour or, when shouldBeEnabled is false, the disabled colour.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		SetColor(shouldBeEnabled ? mColor : disabledColor);
	}

	void OnHover(bool isOver)
	{
		if (enabled && isEnabled) SetColor(isOver ? hover : defaultColor);
	}

	void OnPress(bool isPressed)
	{
		if (enabled && isEnabled) SetColor(isPressed ? pressed : defaultColor);
	}
}
