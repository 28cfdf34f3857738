/*
 * Passes a unit to the linked UnitDetailDisplay and asks it to display; a null unit changes
 * nothing.
 */
using UnityEngine;

public class UnitDetailListItem : MonoBehaviour 
{
    [SerializeField]
    UnitDetailDisplay m_unitdetaildisplay;

    public void SetData(Unit unit)
    {
		D.Log("Setting Data");
        if (unit != null)
        {
           m_unitdetaildisplay.UnitData = unit;
		   m_unitdetaildisplay.DisplayPrefab();
        }
    }
}
