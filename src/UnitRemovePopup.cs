/*
 * Closes the topmost popup after unloading other prefabs, then runs an optional extra action.
 * Afterwards both HUD bars are opened unless m_openHUDAfterExtraAction is false.
 */
using UnityEngine;

public class UnitRemovePopup : MonoBehaviour 
{
	/// <summary>
	/// Runs after the popup is closed, and before the HUD is reopened.
	/// </summary>
	public GalnovoAction m_extraAction;
	public bool m_openHUDAfterExtraAction = true;
	
	private void RemovePopup()
	{
		GameUtility.UnloadOtherPrefabs();
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
		
		if (m_extraAction != null)
        {
			m_extraAction();
		}
		
		if(m_openHUDAfterExtraAction)
        {
			GameUtility.OpenHUD(true, HUDService.HUDType.Both);
		}
	}
}
