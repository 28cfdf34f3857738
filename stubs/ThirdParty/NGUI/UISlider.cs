// Stands in for NGUI's UISlider (2.x): a 0..1 value shown by stretching the foreground along x (or filling it
// when it is a filled sprite); each change is sent to eventReceiver as functionName (SendMessage).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public Vector2 fullSize = Vector2.zero;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			bool changed = v != rawValue;
			rawValue = v;
			UpdateForeground();
			if (changed && eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		UpdateForeground();
	}

	void UpdateForeground()
	{
		if (foreground == null) return;
		UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
		if (filled != null) { filled.fillAmount = rawValue; return; }
		if (fullSize == Vector2.zero) fullSize = foreground.localScale;
		Vector3 s = foreground.localScale;
		foreground.localScale = new Vector3(fullSize.x * rawValue, s.y, s.z);
	}
}
