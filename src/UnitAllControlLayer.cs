// The control layer of the unit screen's list of all units (PanelControl's layer 0). The screen that
// PanelControl activates decides what a tap on a unit does: 0 (all units) opens the swipeable unit
// details on it, 1 (evolve) and 2 (level up) make it the unit of the evolve or enhance screen. A tap on
// the list's add entry offers more unit inventory for premium currency; Sell opens the sell screen.
// BACK_TO_ALL asks the list to rebuild; VIEW_UNITS hands the details their (unit, sort order as int).
using UnityEngine;

public class UnitAllControlLayer : UnitControlLayer
{
	[SerializeField] private UnitDynamicListHandler m_list;
	[SerializeField] private GameObject m_listLayer;
	[SerializeField] private GameObject m_evolveLayer;
	[SerializeField] private GameObject m_enhanceLayer;
	[SerializeField] private GameObject m_sellLayer;
	[SerializeField] private UnitEnhanceControlLayer m_enhance;
	[SerializeField] private Animation m_animation;

	public static GalnovoAction BACK_TO_ALL;
	public static GalnovoAction VIEW_UNITS;

	private int m_screen;

	protected override void OnEnable()
	{
		base.OnEnable();
		PanelControl.ACTIVATE_SCREEN += OnActivateScreen;
		DragContent.OnUnitHold += OnUnitHold;
		UnitEvolve.BACK_TO_ALL += OnBackToList;
		UnitEnhanceControlLayer.BACK_TO_ALL += OnBackToList;
		UnitSellControlLayer.BACK_TO_ALL += OnBackToList;
	}

	protected override void OnDisable()
	{
		PanelControl.ACTIVATE_SCREEN -= OnActivateScreen;
		DragContent.OnUnitHold -= OnUnitHold;
		UnitEvolve.BACK_TO_ALL -= OnBackToList;
		UnitEnhanceControlLayer.BACK_TO_ALL -= OnBackToList;
		UnitSellControlLayer.BACK_TO_ALL -= OnBackToList;
		base.OnDisable();
	}

	/// <summary>
	/// data[0] is the screen number. The list is re-enabled for it, so that it filters and runs the
	/// tutorial for that screen.
	/// </summary>
	private void OnActivateScreen(params object[] data)
	{
		m_screen = (int)data[0];
		ShowLayer(m_listLayer, null);
		if (m_list != null)
		{
			m_list.enabled = false;
			m_list.screen = m_screen;
			m_list.enabled = true;
		}
	}

	/// <summary>
	/// Only taps on this layer's own list count, and only while the list is shown.
	/// </summary>
	private bool FromMyList(object[] param)
	{
		DragContent content = param[0] as DragContent;
		return content != null && m_list != null && content.transform.parent == m_list.transform
			&& (m_listLayer == null || m_listLayer.activeInHierarchy);
	}

	protected override void OnUnitSelected(object[] param)
	{
		if (!FromMyList(param))
		{
			return;
		}
		Unit unit = (Unit)param[1];
		if (unit == null)
		{
			ShopService.OnServiceClose -= Rebuild;
			ShopService.OnServiceClose += Rebuild;
			EvbeDor.Service.Get<ShopService>().ShopButtonIncreaseUnitInventoryCapacity(string.Empty);
			return;
		}
		switch (m_screen)
		{
			case 1:
				UnitSoloDisplay.unitdata = unit;
				ShowLayer(m_evolveLayer, "Transition_Evolve");
				break;
			case 2:
				UnitSoloDisplay.unitdata = unit;
				ShowLayer(m_enhanceLayer, "Transition_Levelup");
				if (m_enhance != null)
				{
					m_enhance.InitUnitDisplay(unit);
				}
				break;
			default:
				GameUtility.LaunchUnitDetailDisplaySwipe(Rebuild, true);
				VIEW_UNITS.InvokeEvent(unit, (int)m_list.LastSortOrder);
				break;
		}
	}

	private void OnUnitHold(params object[] data)
	{
		if (FromMyList(data) && data[1] != null)
		{
			GameUtility.LaunchUnitDetailDisplay((Unit)data[1], Rebuild, true);
		}
	}

	private void Sell()
	{
		ShowLayer(m_sellLayer, "Transition_Sell");
	}

	private void OnBackToList(params object[] data)
	{
		ShowLayer(m_listLayer, null);
	}

	private void Rebuild(params object[] data)
	{
		BACK_TO_ALL.InvokeEvent();
	}

	/// <summary>
	/// Shows one of the list, evolve, enhance and sell layers and hides the others.
	/// </summary>
	private void ShowLayer(GameObject layer, string clip)
	{
		GameObject[] layers = { m_listLayer, m_evolveLayer, m_enhanceLayer, m_sellLayer };
		foreach (GameObject other in layers)
		{
			if (other != null && other != layer)
			{
				other.SetActive(false);
			}
		}
		if (layer != null)
		{
			layer.SetActive(true);
		}
		if (clip != null)
		{
			m_animation.TryPlayClip(clip);
		}
	}
}
