/*
 * Shows what the unit in UnitSoloDisplay.unitdata evolves into. It looks up the unit's NextEvolve
 * entry in the unit_stats meta table, draws one star per rarity tier, sets the big frame, and
 * loads and spawns the evolved unit's model under m_parentprefab. It redraws on enable and
 * whenever UnitEvolveAnimation.ON_EVOLVE_SUCCESS fires, and destroys the stars on disable. A click
 * opens the evolved unit's detail view, except during the evolve tutorial step.
 */
using UnityEngine;
using UnityExtensions;
using System.Collections;
using System.Collections.Generic;

public class UnitEvolveDisplay : MonoBehaviour
{
	[SerializeField]
	private UISprite m_logo;
	
	[SerializeField]
	private UITexture m_frame;
	
	[SerializeField]
	private GameObject m_star;
	
	[SerializeField]
	private GameObject m_starParent;
	
	[SerializeField]
	private Transform m_starStarPos;
	
	[SerializeField]
	private Transform m_parentprefab;
	
	[SerializeField]
	private int m_gap;
	
	private GameObject m_unitObj;
	
	private TutorialService m_tutorial;
	
    private Dictionary<uint, CustomAnchorPoint> m_anchorpointList;
    
    private MUnit evolveunit;
    
    private List<GameObject> m_starList = new List<GameObject>();
    
	public MUnit EvolvedUnit
	{
		get{ return evolveunit; }
		set{ evolveunit = value; }
	}
	
	private void Awake()
	{
		m_tutorial = EvbeDor.Service.Get<TutorialService>();
	}
	
	private void OnEnable()
	{
		UnitEvolveAnimation.ON_EVOLVE_SUCCESS+=Refresh;
		
		DisplayData();
	}
	
	private void OnDisable()
	{
		UnitEvolveAnimation.ON_EVOLVE_SUCCESS-=Refresh;
		
		if (m_starList.Count>0)
		{
			foreach(GameObject star in m_starList)
			{
				Destroy(star);
			}
			
			m_starList.Clear();
		}
	}
	
	private void Refresh(params object[] data)
	{
		DisplayData();
	}
	
	private void DisplayFrame()
	{
		m_frame.SetTexture(evolveunit.GetBigFrameTexture());
	}
	
	private void CreateRarityStars(int count)
	{
		foreach(GameObject star in m_starList)
		{
			Destroy(star);
		}
		
		m_starList = new List<GameObject>();
		
		for(int i=0;i<count;i++)
		{
			GameObject star = Instantiate(m_star)as GameObject;
			star.transform.parent=m_starParent.transform;
			star.transform.localScale=m_star.transform.localScale;
			// Stars are laid out along x from m_starStarPos, each m_gap further on and at z -1.
			// For example, with a gap of 30 the third star sits 60 right of the start.
			star.transform.localPosition = m_starStarPos.transform.localPosition+new Vector3((i*m_gap),0,-1);
			star.SetActive(true);
			m_starList.Add(star);
		}
		
		// The template star is hidden so that only the spawned copies show.
		m_star.SetActive(false);
	}
	
	public void DisplayData()
	{		
		evolveunit = (MUnit)GameUtility.GetMetaManager().GetMetaObject(
			(long)UnitSoloDisplay.unitdata.getMetaUnit().NextEvolve,
			"unit_stats");
		
		// If the lookup finds no unit, the stars, frame and model are left as they were.
		if (evolveunit!=null)
		{
			if (m_star!=null)
			{
				CreateRarityStars(evolveunit.RarityTier);
			}
			
			DisplayFrame();
			this.StartTask(_DisplayData());
		}
	}
	
	private IEnumerator _DisplayData()
	{			
		var unit_loader = EvbeDor.Service.Get<UnitAssetService>();
			
		yield return this.StartTask(
			unit_loader.loadSingleUnitFlow(
				evolveunit.ID,
				UnitBundleLoader.UNIT_ASSET_TYPE.NB,
				false)).UntilDone;
				
		// A new Unit is built from the meta ID only so it can be displayed, after its bundle has
		// loaded.
		Unit evolvedunit = new Unit (evolveunit.ID);
		
		// The previous model is removed only once the new one is ready to spawn, so a redraw
		// replaces it.
		if (m_unitObj!=null)DestroyObject(m_unitObj);
		
		m_unitObj = GameGUIUtility.DisplayPrefab(
			m_parentprefab,
			evolvedunit,
			(BH6Constants.GameLayer)(m_parentprefab).gameObject.layer,
			true);
		
		GameUtility.DisableAllFx();
	}
	
	private void OnClick()
	{
		if (evolveunit == null)return;
		
		if (m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.EVOLVE) return;		
		
	    GameUtility.LaunchUnitDetailDisplay(
			evolveunit.ID, 
			1,
			null, 
			true, 
			false);
	}
}
