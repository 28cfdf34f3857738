// Screen helpers: a unit figure in a frame, alpha fades and a timed move.
using System.Collections;
using UnityEngine;

public static class GameGUIUtility
{
	/// <summary>
	/// Puts a copy of the unit's full prefab under parent, placed and scaled by its
	/// PrefabAnchorPoint, on the given layer so that parent's camera draws it. The unit's bundle
	/// must be loaded already (or the prefab be in Resources); otherwise an error is logged and
	/// null returned. disableFx switches the robot effects off afterwards, as the unit lists do.
	/// </summary>
	public static GameObject DisplayPrefab(Transform parent, Unit unit, BH6Constants.GameLayer layer, bool disableFx = true)
	{
		GameObject prefab = unit == null ? null : unit.GetFullUnitPrefab();
		if (prefab == null)
		{
			D.Error("Unit prefab not loaded: " + (unit == null ? "null" : unit.unit_id.ToString()));
			return null;
		}

		GameObject unitObject = (GameObject)Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		unitObject.SetActive(true);
		unitObject.transform.parent = parent;

		PrefabAnchorPoint anchorPoint = unitObject.GetComponent<PrefabAnchorPoint>();
		if (anchorPoint != null)
		{
			unitObject.transform.localScale = new Vector3(anchorPoint.scaleX, anchorPoint.scaleY, 1f);
			unitObject.transform.localPosition = new Vector3(anchorPoint.x, anchorPoint.y, 0f);
		}

		GameUtility.SetLayerRecursively(unitObject, layer);
		if (disableFx)
		{
			GameUtility.DisableAllFx();
		}
		return unitObject;
	}

	public static GameObject DisplayPrefab(Transform parent, uint unitId, BH6Constants.GameLayer layer, bool disableFx = true)
	{
		return DisplayPrefab(parent, new Unit(unitId), layer, disableFx);
	}

	public static IEnumerator FadeIn(float time, ChangeAlpha target)
	{
		return FadeAlpha(time, target, null, 0f, 1f);
	}

	public static IEnumerator FadeOut(float time, ChangeAlpha target)
	{
		return FadeAlpha(time, target, null, 1f, 0f);
	}

	public static IEnumerator FadeIn(float time, UIWidget target)
	{
		return FadeAlpha(time, null, target, 0f, 1f);
	}

	public static IEnumerator FadeOut(float time, UIWidget target)
	{
		return FadeAlpha(time, null, target, 1f, 0f);
	}

	/// <summary>
	/// Moves the alpha linearly from one value to the other over time seconds, one step a frame,
	/// ending exactly on the target value. A time of zero or less sets it at once.
	/// </summary>
	static IEnumerator FadeAlpha(float time, ChangeAlpha changeAlpha, UIWidget widget, float from, float to)
	{
		float elapsed = 0f;
		while (elapsed < time)
		{
			SetAlpha(changeAlpha, widget, Mathf.Lerp(from, to, elapsed / time));
			yield return null;
			elapsed += Time.deltaTime;
		}
		SetAlpha(changeAlpha, widget, to);
	}

	static void SetAlpha(ChangeAlpha changeAlpha, UIWidget widget, float alpha)
	{
		if (changeAlpha != null)
		{
			changeAlpha.m_alpha = alpha;
		}
		if (widget != null)
		{
			widget.alpha = alpha;
		}
	}

	/// <summary>
	/// Moves the transform in world space from where it is to target in a straight line at even
	/// speed over time seconds, ending exactly on target.
	/// </summary>
	public static IEnumerator LinearInterpolateTransform(this Transform transform, Vector3 target, float time)
	{
		Vector3 start = transform.position;
		float elapsed = 0f;
		while (elapsed < time && transform != null)
		{
			transform.position = Vector3.Lerp(start, target, elapsed / time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (transform != null)
		{
			transform.position = target;
		}
	}
}
