// Grows the clip area of the UIPanel on its object by the screen height beyond the designed 960, so a
// scroll panel laid out for the designed screen fills a taller one (centred, as the screen grows both ways).
using UnityEngine;
using EvbeDor;

public class ClippingPanelExtender : MonoBehaviour
{
	private bool m_extended;

	/// <summary>
	/// Only the first call changes the clip area.
	/// </summary>
	public void ExtendClippingPanel()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (m_extended || panel == null)
		{
			return;
		}
		m_extended = true;
		float extra = EvbeDorUtilities.RootScreenHeight() - EvbeDorUtilities.designedHeight;
		if (extra > 0f)
		{
			Vector4 clip = panel.clipRange;
			clip.w += extra;
			panel.clipRange = clip;
		}
	}
}
