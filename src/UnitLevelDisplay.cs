/*
 * Each time the object is enabled, sets the label to "Lv." followed by the current level of
 * UnitSoloDisplay.unitdata.
 */
using UnityEngine;

public class UnitLevelDisplay : MonoBehaviour {

    [SerializeField]
    private UILabel m_label;

	void OnEnable()
	{
        m_label.text = "Lv." + UnitSoloDisplay.unitdata.GetCurrentLevel().ToString();
	}
}
