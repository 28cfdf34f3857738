/*
 * Shows the player's squad formations as a swipeable row, with one cloned node per formation
 * spaced a screen width apart. Dots, a team label and arrows track the formation in view. Each
 * swipe or arrow shift updates the selected index, stores it as the player's current formation and
 * raises SQUAD_CHANGED. Tapping a slot leaves for unit selection. Returning rebuilds the nodes and
 * re-centres on the current formation. Closing first validates the formations, then recomputes
 * each unit's in-squad flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class SquadEditHandler : MonoBehaviour
{
	public static GalnovoAction SQUAD_EDIT_CLOSE;
	public static GalnovoAction SQUAD_CHANGED;
	public static GalnovoAction SQUAD_EDIT_SELECT;

	[SerializeField]
	private GameObject m_top;
	[SerializeField]
	private GameObject m_screen1;
	[SerializeField]
	private GameObject m_screen2;
	[SerializeField]
	private GameObject m_leftArrow;
	[SerializeField]
	private GameObject m_rightArrow;
	[SerializeField]
	private DragSnapHandler m_drag_handler;
	[SerializeField]
	private GameObject m_dotted_scroll;
	[SerializeField]
	private GameObject m_squadNode;
	[SerializeField]
	private GameObject[] m_buttons;
	[SerializeField]
	private UILabel m_squadlabel;
	
	private List<UISprite> m_scroll_dots;
	private readonly int DOT_COUNT = 5;
	private readonly string UNSELECTED_DOT = "dot_unselect";
	private readonly string SELECTED_DOT = "dot_selected";
	private readonly Vector3 UNSELECT_SIZE = new Vector3(10.0f, 10.0f, 1.0f);
	private readonly Vector3 SELECT_SIZE = new Vector3(15.0f, 15.0f, 1.0f);
	
	private int m_selected_squad = 0;

	private List<GameObject> m_squadlist;
	/// <summary>
	/// True while the squad row page is shown, and false on the edit page or during unit selection;
	/// OnSquadCancel branches on it.
	/// </summary>
	private bool b_main_page;
	private bool m_squadEdit = false;
	private readonly int TEAM_SIZE = 5;
	private TutorialService m_tutorial;
	private bool m_editButton = false;

	private void Awake()
	{
		m_squadlist = new List<GameObject>();
		m_scroll_dots = new List<UISprite>();
		for(int i = 1; i <= DOT_COUNT; i++)
		{
			// Each dot is found by child name, so the dotted scroll must hold children named 1
			// through 5.
			GameObject obj = m_dotted_scroll.transform.Find( i.ToString() ).gameObject;
			m_scroll_dots.Add(obj.GetComponent<UISprite>());
		}

		m_screen1.SetActive(true);
		m_screen2.SetActive(false);
		
		b_main_page = true;
		
		m_tutorial = EvbeDor.Service.Get<TutorialService>();
		
	}

	private void Start()
	{
		InitData();
		HandleShowArrow();
	}

	public void SwitchEditButton( bool value )
	{
		m_buttons[0].SetActive(value);
	}
		
	private void OnEnable()
	{
		// Static events are subscribed here and removed in OnDisable, so a disabled handler stops
		// receiving them.
		DragSnapHandler.MOVE_END += OnSquadMoved;
		SquadControlLayer.ON_CLOSE += OnSquadEdited;
		SquadEditControl.OnClicked += OnSquadEdited;
		ThumbNode.OnUnitSelected += OnUnitClicked;
		ThumbNode.OnUnitHold += OnUnitHold;
	}
	

	private void OnDisable()
	{
		DragSnapHandler.MOVE_END -= OnSquadMoved;
		SquadControlLayer.ON_CLOSE -= OnSquadEdited;
		SquadEditControl.OnClicked -= OnSquadEdited;
		ThumbNode.OnUnitSelected -= OnUnitClicked;
		ThumbNode.OnUnitHold -= OnUnitHold;
	}

	private void InitData()
	{
		m_squadNode.SetActive(true);
		List<List<int>> formations = GameUtility.GetGamePlayer().formations;
		int count = 0;
		foreach(List<int> formation in formations)
		{
			GameObject squadNode = Instantiate(m_squadNode) as GameObject;
			squadNode.name = count.ToString();
			squadNode.transform.parent = m_squadNode.transform.parent;
			squadNode.transform.localPosition = m_squadNode.transform.localPosition;
			squadNode.transform.localScale = m_squadNode.transform.localScale;

			// Clones sit one screen width apart; with a width of 640, the formation at count 2 is
			// placed 1280 to the right of the template.
			squadNode.transform.localPosition += count * new Vector3(EvbeDor.EvbeDorUtilities.RootScreenWidth(), 0.0f, 0.0f);
			squadNode.GetComponent<SquadNode>().SetData(formation, true);
			squadNode.GetComponent<SquadNode>().SetLeaderData(formation);
			m_squadlist.Add(squadNode);
			count++;
		}
		m_squadNode.SetActive(false);

		m_drag_handler.m_moveCellDis = EvbeDor.EvbeDorUtilities.RootScreenWidth();
		m_drag_handler.m_listsize = count;
		
		// Scrolls the row left by curr_formation_id cells and raises the move count by the same
		// amount, so the current formation is in view; an id of 2 shifts by two widths.
		m_drag_handler.transform.localPosition -= new Vector3(m_drag_handler.m_moveCellDis, 0.0f, 0.0f) * GameUtility.GetGamePlayer().curr_formation_id;
		m_drag_handler.m_moveCount += GameUtility.GetGamePlayer().curr_formation_id;
		m_selected_squad = GameUtility.GetGamePlayer().curr_formation_id;
		
		OnUpdateScroll();
	}

	private void OnSquadEdited(params object[] data)
	{
		b_main_page = true;
		
		GUIMenuSlideExtension.DoSlideIn(m_top, 0.25f);
		GUIMenuSlideExtension.DoSlideIn(m_screen1, 0.25f);
		
		m_buttons[1].SetActive(false);

		// Nodes are refilled first. The row then goes back to cell 0 and is shifted to the current
		// formation. Without ResetSquad, the relative shift in RefreshSquad would add to the old
		// offset.
		RefreshSquadData();
		ResetSquad();
		RefreshSquad();

		if (SQUAD_CHANGED != null)
		{
			SQUAD_CHANGED.InvokeEvent();
		}
	}

	private void ResetSquad()
	{
		m_drag_handler.transform.localPosition = new Vector3(0.0f,0.0f,m_drag_handler.transform.localPosition.z);
		m_drag_handler.m_moveCount = 0;
	}

	private void RefreshSquad()
	{
		m_drag_handler.transform.localPosition -= new Vector3(m_drag_handler.m_moveCellDis, 0.0f, 0.0f) * GameUtility.GetGamePlayer().curr_formation_id;
		m_drag_handler.m_moveCount += GameUtility.GetGamePlayer().curr_formation_id;
		m_selected_squad = GameUtility.GetGamePlayer().curr_formation_id;
		OnUpdateScroll();
		HandleShowArrow();
	}

	private void RefreshSquadData()
	{
		List<List<int>> t_data = GameUtility.GetGamePlayer().formations;
		for(int i = 0 ; i < m_squadlist.Count ; i++)
		{
			m_squadlist[i].GetComponent<SquadNode>().SetData(t_data[i],true);
			m_squadlist[i].GetComponent<SquadNode>().SetLeaderData(t_data[i]);
		}
				
	}

	private void OnSquadMoved(object[] objects)
	{
		// objects[0] is the signed step of the finished drag, such as -1 or 1, and the new index
		// is saved as the player's current formation.
		m_selected_squad += (int)objects[0];
		GamePlayer t_player = GameUtility.GetGamePlayer();
		t_player.ChangeCurrentFormationIndex(m_selected_squad, true);

		SQUAD_CHANGED.InvokeEvent();
		OnUpdateScroll();

		HandleShowArrow();
	}
	
	private void OnUpdateScroll()
	{
		// Maps the formation index onto the fixed dots and rounds the result. With 4 formations
		// and index 3, 3 / 4 * 5 = 3.75 rounds to 4, which is the fifth dot, and the label shows
		// 5.
		int toselect = Mathf.RoundToInt(m_selected_squad / (float)m_squadlist.Count * DOT_COUNT);
		foreach (UISprite dot in m_scroll_dots)
		{
			dot.spriteName = UNSELECTED_DOT;
		}
		m_scroll_dots[toselect].spriteName = SELECTED_DOT;
		string t_teamnumber = Text.Get("BM_SQUAD_TEAMNUM");
		m_squadlabel.text = t_teamnumber + string.Format(" {0}", (toselect + 1));
	}

	private void OnSquadCancel( GameObject objClicked )
	{
		// On the main page the popup closes only if the formation check passes. On any other page
		// it returns to the main page and shows the bottom HUD again.
		if (b_main_page && CheckAndSaveData())
		{
			EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
			SQUAD_EDIT_CLOSE.InvokeEvent();
		}
		else if (!b_main_page)
		{
			b_main_page = true;
			OnSquadEdited();
			GUIMenuSlideExtension.DoSlideOut(m_screen2,0.0f);
			m_buttons[1].SetActive(false);
			GameUtility.OpenHUD( true, HUDService.HUDType.Bottom );
		}
	}

	void OnEditClicked( GameObject objClicked )
	{		
		b_main_page = false;
		// The top bar slides out at once and back in over 0.25 seconds alongside screen 2, while
		// screen 1 stays out.
		GUIMenuSlideExtension.DoSlideOut(m_top, 0.0f);
		GUIMenuSlideExtension.DoSlideOut(m_screen1, 0.0f);
		GUIMenuSlideExtension.DoSlideIn(m_top, 0.25f);
		GUIMenuSlideExtension.DoSlideIn(m_screen2, 0.25f);

		m_buttons[1].SetActive(true);

		SquadEditControl content = m_screen2.GetComponentInChildren<SquadEditControl>();
		if (content) content.ClearList();

		GameUtility.OpenHUD( false, HUDService.HUDType.Bottom );
	}
		
	private void OnUnitClicked(object[] data)
	{
		GamePlayer t_player = GameUtility.GetGamePlayer();
		
		// While the tutorial is adding a unit, selection goes through LoadThumbNail, which also
		// moves the tutorial forward.
		if( EvbeDor.Service.Get<TutorialService>().AddYellowUnit() )
		{
			this.StartTask( LoadThumbNail(data) );
			return;
		}

		if (m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP)
		{
			return;
		}
		b_main_page = false;
		m_squadEdit = true;
		
		GUIMenuSlideExtension.DoSlideOut(m_top, 0.0f);
		GUIMenuSlideExtension.DoSlideOut(m_screen1, 0.0f);
		GUIMenuSlideExtension.DoSlideOut(m_screen2, 0.0f);
		m_buttons[2].SetActive(true);
		EvbeDor.Service.Get<PopupService>().ShowSquadEditSelection();
		// data[0] is the slot index as a string.
		string slotText = (string)data[0];
		int itemToEquip = int.Parse(slotText);
		
		SQUAD_EDIT_SELECT.InvokeEvent(itemToEquip, false);
	}

	IEnumerator LoadThumbNail(object[] data)
	{
		EvbeDor.Service.Get<PopupService>().ShowPolling(string.Empty);
		UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();
		// Loads the thumbnail asset for unit id 7 only if it is not yet loaded, and waits for it
		// behind a polling popup.
		if (!unit_loader.isUnitLoaded( 7, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB ))
		{
			yield return this.StartTask( unit_loader.loadSingleUnitFlow( 7, UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, false, false ) ).UntilDone;
		}
		EvbeDor.Service.Get<PopupService>().HidePolling();

		yield return null;

		TutorialService tutorial = EvbeDor.Service.Get<TutorialService>();

		b_main_page = false;
		m_squadEdit = true;
		
		GUIMenuSlideExtension.DoSlideOut(m_top, 0.0f);
		GUIMenuSlideExtension.DoSlideOut(m_screen1, 0.0f);
		GUIMenuSlideExtension.DoSlideOut(m_screen2, 0.0f);
		m_buttons[2].SetActive(false);
		tutorial.ForwardProgress();
		EvbeDor.Service.Get<PopupService>().ShowSquadEditSelection();

		string slotText = (string)data[0];
		int itemToEquip = int.Parse(slotText);
		
		SQUAD_EDIT_SELECT.InvokeEvent(itemToEquip, false);
	}
	
	private void OnUnitHold(object[] data)
	{
		
		// data[0] names a slot in the selected formation. A filled slot opens the unit details,
		// and a null slot falls through to the click path.
		List<Unit> t_data = GameUtility.GetGamePlayer().GetSelectedFormation();
		string t_pos = (string)data[0];
		Unit t_unit = t_data[int.Parse(t_pos)];

	
		if( EvbeDor.Service.Get<TutorialService>().AddYellowUnit() )
		{
			this.StartTask( LoadThumbNail(data) );
			return;
		}

		if (m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP)
		{
			return;
		}
		if (t_unit != null)
		{
			GameUtility.LaunchUnitDetailDisplay(t_unit);
		}
		else
		{
			OnUnitClicked(data);
		}
	}

	private void OnSquadShift( GameObject objClicked )
	{		
		float t_time = 0.0f;
		
		if (Time.time - t_time < 0.2f)
			return;
		
		// The clicked button's name is the signed step, for example -1 or 1.
		int step = int.Parse(objClicked.name);
		
		if (m_drag_handler.m_updating)
			return;
		// The target cell must stay in 0 to listsize - 1; with 4 formations at cell 3, a step of 1
		// gives 4 and is ignored.
		if (m_drag_handler.m_moveCount + step >= 0
		    && m_drag_handler.m_moveCount + step < m_drag_handler.m_listsize)
		{
			m_drag_handler.m_moveCount += step;

			this.StartTask(m_drag_handler.Move(step));
		}
	}

	private bool CheckAndSaveData()
	{
		// Only valid formations are saved: the in-squad flags are recomputed and the player is
		// marked dirty.
		if (CheckFormationData())
		{
			ChangeInsSquadDisplay();
			GameUtility.GetGamePlayer().IsDirty = true;
			return true;
		}
		return false;
	}

	private bool CheckFormationData()
	{
		List<List<int>> t_data = GameUtility.GetGamePlayer().formations;
		for ( int position = 0; position < t_data.Count; position++ )
		{
			// Slot 0 holds the leader, and 0 means no unit. An all-empty formation passes, but any
			// other formation without a leader fails with its index in the message.
			if (t_data[position][0] == 0)
			{
				if (IsFormationEmpty(position))
				{
					continue;
				}
				EvbeDor.Service.Get<PopupService>().ShowErrorPopup("Team Setup Error", string.Format("Team No. {0} does not have a Leader selected", position), ErrorType.OtherErrors, "OK");
				return false;
			}
		}

		if (IsFormationEmpty(GameUtility.GetGamePlayer().curr_formation_id))
		{
			EvbeDor.Service.Get<PopupService>().ShowErrorPopup("Team Setup Error", string.Format("Active Formation Cannot be empty"), ErrorType.OtherErrors, "OK");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks only the first TEAM_SIZE slots, so each formation must hold at least five entries.
	/// </summary>
	bool IsFormationEmpty(int formationNumber)
	{
		List<List<int>> formations = GameUtility.GetGamePlayer().formations;
		List<int> formation = formations[formationNumber];
		for(int i = 0; i < TEAM_SIZE; i++)
		{
			if (formation[i] != 0)
			{
				return false;
			}
		}
		return true;
	}


	private void ChangeInsSquadDisplay()
	{
		List<List<int>> t_data = GameUtility.GetGamePlayer().formations;
		GamePlayer t_player = GameUtility.GetGamePlayer();
		// Clears the flag on every unit first, so units dropped from all formations end up false.
		// Each non-zero id in any formation is then looked up by its string key and flagged.
		foreach(KeyValuePair<string,Unit> dd in t_player.GetAllUnits())
		{
			dd.Value.isInSquad = false;
		}

		for ( int i = 0; i < t_data.Count; i++ )
		{
			for ( int j = 0; j < TEAM_SIZE; j++ )
			{
				int unit_id = t_data[i][j];
				if (unit_id != 0)
				{
					t_player.units[unit_id.ToString()].isInSquad = true;
				}
			}
		}	
	}

	/// <summary>
	/// At cell 0 only the left arrow is hidden, and at the last cell only the right arrow; in
	/// between, both are shown if hidden.
	/// </summary>
	private void HandleShowArrow()
	{
		if( m_drag_handler.m_moveCount <= 0 )
		{
			if( m_leftArrow != null ) m_leftArrow.SetActive( false );
		}
		else if( m_drag_handler.m_moveCount >= (m_drag_handler.m_listsize - 1) )
		{
			if( m_rightArrow != null ) m_rightArrow.SetActive( false );
		}
		else
		{
			if( m_leftArrow != null && m_leftArrow.activeSelf == false ) m_leftArrow.SetActive( true );
			if( m_rightArrow != null && m_rightArrow.activeSelf == false ) m_rightArrow.SetActive( true );
		}
	}
}
