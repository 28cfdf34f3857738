// One slot of the squad frame over the unit screens (UnitSetTeamDisplay): a tap while the frame is at
// rest opens the unit choice for that slot and raises SQUAD_EDIT_SELECT with the slot number, which the
// choice's SquadControlLayer takes as the slot to fill.
using UnityEngine;

public class SquadFrameControl : MonoBehaviour
{
	/// <summary>
	/// Formation slot of this frame; 0 is the leader.
	/// </summary>
	[SerializeField] private int m_index;

	public static GalnovoAction SQUAD_EDIT_SELECT;

	private void OnClick()
	{
		UnitSetTeamDisplay display = NGUITools.FindInParents<UnitSetTeamDisplay>(gameObject);
		if (display != null && display.IsSquadFrameMoving)
		{
			return;
		}
		EvbeDor.Service.Get<PopupService>().ShowSquadEditSelection();
		SQUAD_EDIT_SELECT.InvokeEvent(m_index);
	}
}
