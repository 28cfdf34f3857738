/*
 * Shows whether UnitSoloDisplay.unitdata is locked as a lock or unlock sprite. The sprite is set
 * on enable, and LockDisplay flips the flag and updates the sprite to match. Both methods do
 * nothing when the sprite reference or the unit is missing.
 */
using UnityEngine;

public class UnitLockDisplay : MonoBehaviour 
{
	[SerializeField] private UISprite m_lockDisplay;

	void OnEnable()
	{
		if(m_lockDisplay != null && UnitSoloDisplay.unitdata != null)
        {
			m_lockDisplay.spriteName = (UnitSoloDisplay.unitdata.is_locked) ? "icon_lock" : "icon_unlock";
        }
	}
	
	private void LockDisplay()
	{
        if (m_lockDisplay != null && UnitSoloDisplay.unitdata != null)
        {
			UnitSoloDisplay.unitdata.is_locked = !(UnitSoloDisplay.unitdata.is_locked);
			if(m_lockDisplay)
            {
				m_lockDisplay.spriteName = (UnitSoloDisplay.unitdata.is_locked) ? "icon_lock" : "icon_unlock";
            }
		}
	}
}
