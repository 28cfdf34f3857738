/*
 * Shows the 3D model of the unit held in UnitSoloDisplay.unitdata. When the evolve panel reports
 * that its animation has ended, it evolves that unit, reloads the model and opens the info panel.
 * Enabling subscribes to UnitEvolveAnimationPanel.ON_UNIT_END and starts loading. Disabling
 * unsubscribes, destroys the spawned model and unloads other prefabs. The model loads as a task
 * that waits for the unit's asset bundle before it spawns the prefab under this transform.
 */
using UnityEngine;
using UnityExtensions;
using System.Collections;
using System.Collections.Generic;

public class UnitAnimationDisplay : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_info;
	
	private Unit m_unit;
	private GameObject m_unitObj;
	
	[SerializeField]
	private UILabel m_label;
	
	private void OnEnable()
	{
		UnitEvolveAnimationPanel.ON_UNIT_END += Refresh;
		DisplayData();
		
		if(m_info!=null)
		{
			m_info.SetActive(false);
		}
	}
	
	private void OnDisable()
	{
		UnitEvolveAnimationPanel.ON_UNIT_END -= Refresh;
		
		if (m_unitObj!=null)DestroyObject(m_unitObj);
		GameUtility.UnloadOtherPrefabs();
	}
	
	private void ShowInfo()
	{
		if (m_info!=null)
		{
			m_info.SetActive(true);
			m_info.GetComponent<UnitSoloDisplay>().displayUnit = UnitSoloDisplay.unitdata;
			m_info.GetComponent<UnitSoloDisplay>().DisplayData();
		}
	}
	
	/// <summary>
	/// The order matters. The old model is removed first, then EvolveUnit changes the shared unit
	/// data, and only after that are the label, model and info panel built from the evolved state.
	/// </summary>
	private void Refresh(params object[] data)
	{
		if (m_unitObj!=null) DestroyObject(m_unitObj);
		
		UnitSoloDisplay.unitdata.EvolveUnit();
		
		DisplayText();
		
		DisplayData();
		
		ShowInfo();
		
		GameUtility.OpenHUD(true,HUDService.HUDType.Top);	
	}
	
	private void DisplayText()
	{
		if (m_label!=null)
		{
			switch(UnitSoloDisplay.unitdata.getMetaUnit().RarityTier)
			{
			case 1:
				// Each text key is the rarity key with 'B' prepended. Tiers outside 1 to 5 leave
				// the label unchanged.
				m_label.text = Text.Get('B'+"M_UEVL_COMMON");
				break;
			
			case 2:
				m_label.text = Text.Get('B'+"M_UEVL_UNCOMMON");
				break;
			
			case 3:
				m_label.text = Text.Get('B'+"M_UEVL_RARE");
				break;
			
			case 4:
				m_label.text = Text.Get('B'+"M_UEVL_SUPERRARE");
				break;
			
			case 5:
				m_label.text = Text.Get('B'+"M_UEVL_ULTRARARE");
				break;
			}
		}
	}
	
	public void DisplayData()
	{
		m_unit=UnitSoloDisplay.unitdata;
		
		if (m_unit!=null)
		{
			this.StartTask(_DisplayData());
		}
	}
	
	private IEnumerator _DisplayData()
	{
		var unit_loader = EvbeDor.Service.Get<UnitAssetService>();
	
		yield return this.StartTask(
			unit_loader.loadSingleUnitFlow(
				m_unit.unit_id,
				UnitBundleLoader.UNIT_ASSET_TYPE.NB,
				false)).UntilDone;
					
		// This runs only after the asset load finishes. The prefab takes this object's layer.
		m_unitObj = GameGUIUtility.DisplayPrefab(
			transform,
			m_unit,
			(BH6Constants.GameLayer)(gameObject.layer));
	}
	
	private void Move()
	{
	}
	
	private void EndAnimation()
	{
	
	}
}
