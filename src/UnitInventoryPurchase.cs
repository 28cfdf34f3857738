/*
 * Closes the purchase panel by deactivating its own game object when Exit is called.
 */
using UnityEngine;

public class UnitInventoryPurchase : MonoBehaviour 
{
	[SerializeField] private GameObject m_failed;
	[SerializeField] private UnitAllControlLayer m_control;
	[SerializeField] private HUD m_hud;

	private void Exit()
	{
		gameObject.SetActive(false);
	}
}
