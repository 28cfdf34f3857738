// Stands in for NGUI's UIImageButton (2.x): swaps its target sprite between the normal, hover and pressed sprites.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	void OnEnable()
	{
		SetSprite(normalSprite);
	}

	void OnHover(bool isOver)
	{
		if (enabled) SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (enabled) SetSprite(pressed ? pressedSprite : normalSprite);
	}

	void SetSprite(string spriteName)
	{
		if (target == null || string.IsNullOrEmpty(spriteName)) return;
		target.spriteName = spriteName;
		target.MakePixelPerfect();
	}
}
