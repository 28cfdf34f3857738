/*
 * Runs the first-time starter unit choice. Start locks the HUD under a key, builds three
 * display-only units from the tutorial service's starter IDs, loads and places their prefabs in
 * the slots, and preselects the first unit. OnUnitSelected changes the selection and the covers
 * according to the clicked object's name. OnChoose shows a confirmation popup whose positive
 * button runs OnConfirm. OnConfirm replaces the player's units with the starter and two fixed
 * companions, rebuilds the formations, notifies ON_SQUAD_EDITED, ends the tutorial and reopens the
 * HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityExtensions;

public class UnitStarterSelection : MonoBehaviour 
{
	[SerializeField] private GameObject[] m_slots;
	[SerializeField] private UILabel[] m_names;
	[SerializeField] private GameObject[] m_covers;
	private TutorialService m_service;
	private HUDService m_HUD;
	/// <summary>
	/// The same key must reach Lock and Unlock, so the HUD lock taken in Start is released only in
	/// OnConfirm.
	/// </summary>
	private readonly string KEY = "STARTER";
	
	private Unit[] m_starterUnits;
	private Unit m_selected;
	
	public static GalnovoAction ON_SQUAD_EDITED;
	
	private void Start()
	{
		m_service = EvbeDor.Service.Get<TutorialService>();
		m_HUD = EvbeDor.Service.Get<HUDService>();
		m_HUD.OpenHUD( false , HUDService.HUDType.Both );
		m_HUD.Lock( KEY );
		// The list must hold at least three IDs, because indices 0 to 2 are read below.
		List<uint> starterunits = m_service.StaterUnits;
		
		// The three display iterators are added here, and none of their bodies runs until
		// task.Start enumerates them.
		ParallelTasks task = new ParallelTasks(this);
		
		m_starterUnits = new Unit[3];
		
		// These units are built with ID 0 only for display; the player's real units are created in
		// OnConfirm.
		m_starterUnits[0] = new Unit() { ID = 0 , unit_id = starterunits[0]};
		task.addTask(_DisplayData(m_starterUnits[0] , m_slots[0] ));

		if( m_names[0] != null )
		{
			m_names[0].text = Text.Get( m_starterUnits[0].getMetaUnit().UnitName );
		}
		
		m_starterUnits[1] = new Unit() { ID = 0 , unit_id = starterunits[1]};
		task.addTask(_DisplayData(m_starterUnits[1] , m_slots[1] ));

		// Name labels 1 and 2 are filled crosswise: label 2 shows starter 1 and label 1 shows
		// starter 2, the same pairing that OnUnitSelected uses for covers 1 and 2.
		if( m_names[2] != null )
		{
			m_names[2].text = Text.Get( m_starterUnits[1].getMetaUnit().UnitName );
		}
		m_starterUnits[2] = new Unit() { ID = 0 , unit_id = starterunits[2]};
		task.addTask(_DisplayData(m_starterUnits[2] , m_slots[2] ));
		
		if( m_names[1] != null )
		{
			m_names[1].text = Text.Get( m_starterUnits[2].getMetaUnit().UnitName );
		}
		

		task.Start();

		// Preselects the first starter without touching the covers, so their initial state comes
		// from the scene.
		m_selected = m_starterUnits[0];

        if (m_HUD != null)
        {
            m_HUD.SetHUDTitle(Text.Get("USS_HUDTITLE"));
        }
	}
		
	/// <summary>
	/// When the prefab is missing, waits for the asset service to load it and then checks again; if
	/// it is still missing, logs and stops without placing anything.
	/// </summary>
	private IEnumerator _DisplayData(Unit unit , GameObject parent )
	{ 
		GameObject prefab = unit.GetFullUnitPrefab();
		if( prefab == null )
		{
			UnitAssetService assetservice = EvbeDor.Service.Get<UnitAssetService>();
			yield return this.StartTask(assetservice.loadSingleUnitFlow( unit.unit_id , UnitBundleLoader.UNIT_ASSET_TYPE.NB ,false,false)).UntilDone;
		}
		 
		prefab = unit.GetFullUnitPrefab();
		if( prefab == null )
		{
			D.Error("Animation cannot be found" , false );
			yield break;
		}
		
		GameObject unit_object = (GameObject)Instantiate( prefab , prefab.transform.position , prefab.transform.rotation );
		unit_object.SetActive(true);
		// Parenting before the anchor values are set makes the scale and position relative to the
		// slot.
		unit_object.transform.parent = parent.transform;

		var anchorpoint = unit_object.GetComponent<PrefabAnchorPoint>();
		if( anchorpoint != null )
		{
			unit_object.transform.localScale = new Vector3(anchorpoint.scaleX,anchorpoint.scaleY,1);
			unit_object.transform.localPosition = new Vector3(anchorpoint.x,anchorpoint.y,0);
		}
		
		GameUtility.SetLayerRecursively( unit_object , (BH6Constants.GameLayer)parent.layer);
		GameUtility.DisableAllFx();
		
	}
	
	
	/// <summary>
	/// Exactly one cover is hidden. "r" selects starter 0 and uncovers cover 0, "g" selects starter
	/// 2 and uncovers cover 1, and any other name selects starter 1 and uncovers cover 2.
	/// </summary>
	private void OnUnitSelected( GameObject objclicked )
	{
		if( objclicked.name == "r" )
		{
			m_selected = m_starterUnits[0];
			m_covers[0].SetActive(false);
			m_covers[1].SetActive(true);
			m_covers[2].SetActive(true);
		}
		else if( objclicked.name == "g" )
		{
			m_selected = m_starterUnits[2];
			m_covers[0].SetActive(true);
			m_covers[1].SetActive(false);
			m_covers[2].SetActive(true);
		}
		else
		{
			m_selected = m_starterUnits[1];
			m_covers[0].SetActive(true);
			m_covers[1].SetActive(true);
			m_covers[2].SetActive(false);
		}
	}
	
	private void OnChoose()
	{
        if (m_selected == null) return;

        string _title = Text.Get("USS_TITLE");
        string _msg = string.Format(Text.Get("USS_CONTENT"), Text.Get(m_selected.getMetaUnit().UnitName));

        string nameFormat = Text.Get(m_selected.getMetaUnit().UnitName);
        // An empty name is skipped because String.Replace throws on an empty old value. Red, green
        // and blue names are wrapped in a color tag ending with [-] everywhere they occur, and
        // other elements leave the message unchanged.
        if (nameFormat != string.Empty)
        {
            switch (m_selected.getMetaUnit().UnitElement)
            {
                case MUnit.enumUnitElement.eRED:
                    if (_msg.Contains(nameFormat))
                    {
                        string _msgElement = "[DC143C]" + nameFormat + "[-]";
                        _msg = _msg.Replace(nameFormat, _msgElement);
                    }
                    break;
                case MUnit.enumUnitElement.eGREEN:
                    if (_msg.Contains(nameFormat))
                    {
                        string _msgElement = "[00FF00]" + nameFormat + "[-]";
                        _msg = _msg.Replace(nameFormat, _msgElement);
                    }
                    break;
                case MUnit.enumUnitElement.eBLUE:
                    if (_msg.Contains(nameFormat))
                    {
                        string _msgElement = "[00BFFF]" + nameFormat + "[-]";
                        _msg = _msg.Replace(nameFormat, _msgElement);
                    }
                    break;
            }
        }

        EvbeDor.Service.Get<PopupService>().ShowGeneralPopup(_title,
            _msg,
			ErrorType.OtherErrors,
        	Text.Get("USS_BUTTON_POSITIVE"),
			new GalnovoAction( OnConfirm ) ,
        	Text.Get("USS_BUTTON_NEGATIVE") );
	}
	
	
	private void OnConfirm( params object[] param )
	{
		m_HUD.Unlock( KEY );
		
		GamePlayer gameplayer = GameUtility.GetGamePlayer();
		
		List<int> l_squad = new List<int>() { 0 , 0 , 0 , 0 , 0 };
		int[] tutoUnitId = new int[3];
		
		// Existing units are discarded before the starter squad is added.
		gameplayer.units.Clear();

		Unit starter, unit1, unit2;

		// Each starter gets a fixed pair of companion unit IDs, and any ID that matches neither of
		// the first two entries takes the third branch.
		if (m_selected.unit_id == BH6Constants.STARTER_UNITS[0])
        {
			starter = gameplayer.AddUnit(BH6Constants.STARTER_UNITS[0], true);
			unit1 = gameplayer.AddUnit(22u, true);
            unit2 = gameplayer.AddUnit(25u, true);

            AnalyticsManager.trackTutorial(Tutorial.QUEST_GO, 11);

            
		}
		else if (m_selected.unit_id == BH6Constants.STARTER_UNITS[1])
		{
			starter = gameplayer.AddUnit(BH6Constants.STARTER_UNITS[1], true);
			unit1 = gameplayer.AddUnit(13u, true);
            unit2 = gameplayer.AddUnit(22u, true);

            AnalyticsManager.trackTutorial(Tutorial.QUEST_GO, 12);
           
		}
		else
		{
			starter = gameplayer.AddUnit(BH6Constants.STARTER_UNITS[2], true);
			unit1 = gameplayer.AddUnit(13u, true);
            unit2 = gameplayer.AddUnit(25u, true);

            AnalyticsManager.trackTutorial(Tutorial.QUEST_GO, 13);

		}

        AnalyticsManager.trackStarterBotSelection(m_selected.unit_id);
        AnalyticsManager.trackFirstTimeUserQuestExperience(FirstTimeUserExperience.STARTER_BOT_SELECTED, "starter_bot_selected");

        starter.isInSquad = true;
		unit1.isInSquad = true;
		unit2.isInSquad = true;
		
		starter.is_locked = true;
		unit1.is_locked = true;
		unit2.is_locked = true;
		
		// Convert.ToInt32 throws OverflowException if an ID exceeds the int range.
		tutoUnitId[0] = System.Convert.ToInt32( starter.ID );
		tutoUnitId[1] = System.Convert.ToInt32( unit1.ID );
		tutoUnitId[2] = System.Convert.ToInt32( unit2.ID );
		
		l_squad[0] = tutoUnitId[0];
		l_squad[1] = tutoUnitId[1];
		l_squad[2] = tutoUnitId[2];
		
		//initialize gameplayer data
		gameplayer.formations.Clear();
		// Every formation first holds only the starter, and then ChangeFormation gives the current
		// formation the full three-unit squad, with slots 3 and 4 left at 0.
		for (int i = 0; i < GamePlayer.FORMATION_COUNT; i++)
        {
			gameplayer.formations.Add( new List<int>() { (int)starter.ID , 0 ,  0 , 0  , 0} );
		}

		gameplayer.ChangeFormation( gameplayer.curr_formation_id , l_squad );
		
		// Listeners are notified only after the formations are rebuilt.
		if(ON_SQUAD_EDITED != null )
		{
			ON_SQUAD_EDITED.InvokeEvent();
		}
		
		EvbeDor.Service.Get<TutorialService>().EndCurrentTutorial( false );
		EvbeDor.Service.Get<PopupService>().CloseTopestPopup( false );
		
		m_HUD.OpenHUD( true , HUDService.HUDType.Both );

        AnalyticsManager.trackFirstTimeUserQuestExperience(FirstTimeUserExperience.FIRST_MAP_VIEW, "first_map_view");

	}
}
