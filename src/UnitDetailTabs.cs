/*
 * Logs a warning each time an OnClick message reaches this object.
 */
using UnityEngine;

public class UnitDetailTabs : MonoBehaviour
{
	private void OnClick()
	{
		D.Warn("OnClicked");
	}
}
