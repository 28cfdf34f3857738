// Stands in for NGUI's NGUIMath (2.x): widget bounds and the springs and constraints the panels use.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		return CalculateRelativeWidgetBounds(root, child, false);
	}

	/// <summary>Bounds, in root's local space, of the widgets on child and below it. Widgets that are disabled
	/// or on an inactive object count only when considerInactive is set. No widgets give empty bounds at zero.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child, bool considerInactive)
	{
		bool isSet = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (root == null || child == null) return b;
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>(considerInactive);
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && (!w.enabled || !w.gameObject.activeInHierarchy)) continue;
			Vector2 min, max;
			w.GetLocalRect(out min, out max);
			Transform t = w.transform;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, 0f);
				Vector3 v = root.InverseTransformPoint(t.TransformPoint(corner));
				if (!isSet) { b = new Bounds(v, Vector3.zero); isSet = true; }
				else b.Encapsulate(v);
			}
		}
		return b;
	}

	/// <summary>How far a rectangle (min, max) must move to lie inside the area; a rectangle larger than the
	/// area is moved only as far as needed to cover it. Axes where the area has no size are left alone.</summary>
	internal static Vector2 ConstrainRect(Vector2 min, Vector2 max, Vector2 areaMin, Vector2 areaMax)
	{
		return new Vector2(ConstrainAxis(min.x, max.x, areaMin.x, areaMax.x), ConstrainAxis(min.y, max.y, areaMin.y, areaMax.y));
	}

	static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		if (areaMax <= areaMin) return 0f;
		if (max - min > areaMax - areaMin)
		{
			if (min > areaMin) return areaMin - min;
			if (max < areaMax) return areaMax - max;
			return 0f;
		}
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}

	/// <summary>Moves from toward to as a spring of the given strength would over deltaTime seconds.</summary>
	internal static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		float f = 1f - Mathf.Exp(-strength * Mathf.Max(deltaTime, 0f));
		return from + (to - from) * f;
	}
}
