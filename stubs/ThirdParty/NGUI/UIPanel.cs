// Stands in for NGUI's UIPanel (2.x): groups widgets and clips them to clipRange (centre x, y; size z, w).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>How far content spanning min..max (panel space) must move to sit within the clip area.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float hx = mClipRange.z * 0.5f, hy = mClipRange.w * 0.5f;
		Vector2 areaMin = new Vector2(mClipRange.x - hx, mClipRange.y - hy);
		Vector2 areaMax = new Vector2(mClipRange.x + hx, mClipRange.y + hy);
		return NGUIMath.ConstrainRect(min, max, areaMin, areaMax);
	}
}
