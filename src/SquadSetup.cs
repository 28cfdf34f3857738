/*
 * Edits the player's squad formations on a working copy, checks them and writes them back to the
 * player. Start copies the formations and current formation id, wires the back buttons of the
 * sub-pages and builds the team list through m_teamMenuHandler. A slot click opens the edit page
 * for that team and slot; UnitSelectedAtEditTeamPage, TeamSelectedAtQuickEditPage and
 * ResetCurrentFormation change the copy. CheckAndSaveData runs on bottom HUD navigation while the
 * component is enabled and on the team back button, which on success raises OnSquadPageClosed and
 * closes the topmost popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;


public class SquadSetup : MonoBehaviour {
	/// <summary>
	/// Each formation is checked and saved over this many slots, so every inner list must hold at
	/// least five entries or the index loops throw.
	/// </summary>
	public const int TEAM_SIZE = 5;
	
	/// <summary>
	/// Raised only after the team back button's check and save succeed.
	/// </summary>
	public static GalnovoAction OnSquadPageClosed;

	public GameObject m_teamSetupPage;
	public GameObject m_editTeamPage;
	public GameObject m_quickTeamEditPage;
	public TeamMenuListHandler m_teamMenuHandler;

	/// <summary>
	/// The page most recently hidden by onCreatePageDone.
	/// </summary>
	private GameObject m_previousPage; 

	/// <summary>
	/// Outer index is the team, inner index the slot; 0 marks an empty slot, slot 0 is the leader,
	/// and other values are unit ids looked up in player.units by their string form.
	/// </summary>
	private List<List<int>> m_formationGroups;

	/// <summary>
	/// Team is -1 until Start copies curr_formation_id; the slot stays -1 until a slot is clicked.
	/// </summary>
	private int m_currentSelectedTeam = -1;
	private int m_currentSelectedSlot = -1;
	
	public int M_currentSelectedTeam {
		get { return m_currentSelectedTeam; }
		set { m_currentSelectedTeam = value; }
	} 
	
	void OnEnable() {
		Service.Get<HUDService>().GetHandler().toNavigateOnBottomHudPressed += CheckAndSaveData;
	}
	
	void OnDisable() {
		Service.Get<HUDService>().GetHandler().toNavigateOnBottomHudPressed -= CheckAndSaveData;
	}
	
	void Start () {	
		// The outer list and each inner list are copies, so slot edits stay local until saved,
		// while reset and quick edit replace whole entries.
		m_formationGroups = new List<List<int>>();
		foreach(List<int> formation in GameUtility.GetGamePlayer().formations) {
			m_formationGroups.Add(new List<int>(formation));
		}
	
		m_currentSelectedTeam = GameUtility.GetGamePlayer().curr_formation_id;	
		
		m_teamSetupPage.SetActive(true);
		m_editTeamPage.SetActive(false);
		m_quickTeamEditPage.SetActive(false);
		

		// Back buttons are found by the child name "BackButton"; only the first match is wired,
		// and none is wired if no child has that name.
		foreach(Transform child in m_editTeamPage.transform) {
			if(child.name == "BackButton") {
				UIEventListener.Get(child.gameObject).onClick += OnEditTeamBackButtonPressed;
				break; 
			}
		} 
		 
		foreach(Transform child in m_quickTeamEditPage.transform) {
			if(child.name == "BackButton") {
				UIEventListener.Get(child.gameObject).onClick += OnQuickTeamEditBackButtonPressed;
				break;
			}
		}
	
		// Built last because it hands m_formationGroups, filled above, to the list handler.
		CreateTeamSetupPage();
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	
	private void OnEditTeamBackButtonPressed(GameObject gameObject) {
		CreateTeamSetupPage();
		onCreatePageDone(m_editTeamPage, m_teamSetupPage);
	}
	
	private void OnQuickTeamEditBackButtonPressed(GameObject gameObject) {
		Debug.Log ("Quick Team Edit back button pressed");
	}
	
	
	private void OnQuickEditTeamButtonPressed() { 
		Debug.Log ("Quick Team Edit button pressed");
		
		
		CreateQuickEditTeamPage();
		onCreatePageDone(m_teamSetupPage, m_quickTeamEditPage);
	}
	
	
	
	
	private void CreateTeamSetupPage() {	
		
		// The highlighted team comes from the player's saved curr_formation_id, not from
		// m_currentSelectedTeam.
		int currentSelectedTeam = GameUtility.GetGamePlayer().curr_formation_id;
		
		m_teamMenuHandler.SetData(new object[] {m_formationGroups});
		m_teamMenuHandler.CreateList(m_formationGroups.Count, m_formationGroups.Count, ListType.Horizontal, false, currentSelectedTeam);
				
	}
	
	private void CreateEditTeamPage(int FormationGroupNumber, int FormationSlot) {		
		
		foreach(Transform child in m_editTeamPage.transform) {
			if(child.name == "UnitDescriptionTemp") {
				UILabel lable = child.GetComponent<UILabel>();
				// Writes the chosen group and slot into the child label named
				// "UnitDescriptionTemp".
				lable.text = string.Format("FormationGroup:{0}, \n FormationSlot:{1} selected ", FormationGroupNumber, FormationSlot );
				break;
			}
		}
	}
		
		
		
	
	private void CreateQuickEditTeamPage() {

	}


	
	/// <summary>
	/// Swaps pages at once with no animation, keeping the hidden page in m_previousPage.
	/// </summary>
	private void onCreatePageDone(GameObject outGoingPage, GameObject inComingPage) {
		m_previousPage = outGoingPage;
		outGoingPage.SetActive(false);
		inComingPage.SetActive(true);
	}
	
	/// <summary>
	/// Returns true only when validation passed and the data was saved.
	/// </summary>
	private bool CheckAndSaveData() {
		if(CheckFormationData()) {
			SaveFormationData();
			return true; 
		}
		return false;
	}
	
	/// <summary>
	/// Example: teams [[0,0,0,0,0],[0,7,0,0,0]]: team 0 is empty and skipped, team 1 has a unit but
	/// a 0 leader, so the error names "Team No. 1" (the zero-based index) and nothing is saved.
	/// Once every team passes, the selected team must still be non-empty.
	/// </summary>
	private bool CheckFormationData() { 
		for(int i = 0; i < m_formationGroups.Count; i++) {
			if(m_formationGroups[i][0] == 0) {
				if(IsFormationEmpty(i)) {
					continue;
				}
				
				Service.Get<PopupService>().ShowErrorPopup("Team Setup Error", 
				                         "Team No. " + i + " does not have a Leader selected", 
				                         ErrorType.OtherErrors, 
				                         "OK",
				                         null,
				                         true);
				return false;
			}
		}
		if(IsFormationEmpty(m_currentSelectedTeam)) {
		
			Service.Get<PopupService>().ShowErrorPopup("Team Setup Error", 
				                         string.Format("Active Formation Cannot be empty"), 
				                         ErrorType.OtherErrors, 
				                         "OK",
				                         null,
				                         true);
		 
			return false;
		}
		 
		return true; 
	}
	
	private bool IsFormationEmpty(int formationNumber) {
		List<int> currentFormation = m_formationGroups[formationNumber];
		// Only the first TEAM_SIZE entries are checked; any extra entries are ignored.
		for(int j = 0; j < TEAM_SIZE; j++) {
			if(currentFormation[j] != 0) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Every unit's isInSquad flag is cleared first so that units dropped from all formations lose
	/// it; then each non-zero id in any formation sets it again.
	/// </summary>
	private void SaveFormationData() {
		GamePlayer player = GameUtility.GetGamePlayer();
		foreach(KeyValuePair<string, Unit> unit in player.GetAllUnits()) {
			unit.Value.isInSquad = false;
		}
		
		for(int i = 0; i < m_formationGroups.Count; i++) {
			for(int j = 0; j < TEAM_SIZE; j++) {
				int unit_id = m_formationGroups[i][j];
				if(unit_id != 0) {			
					player.units[unit_id.ToString()].isInSquad = true;
				}
			}
		}
		
		for(int i = 0; i < m_formationGroups.Count; i++) {			
			player.ChangeFormation(i, m_formationGroups[i], true);
		}
		// The active formation index is written after all formations, taken from
		// m_currentSelectedTeam.
		player.ChangeCurrentFormationIndex(m_currentSelectedTeam, true);
	}
	
 	/// <summary>
 	/// Replaces the selected team's list with five empty slots and refreshes that list entry;
 	/// nothing is saved until CheckAndSaveData.
 	/// </summary>
 	public void ResetCurrentFormation() {	
		List<int> newFormation = new List<int>();
		newFormation.Add (0);
		newFormation.Add (0);
		newFormation.Add (0);
		newFormation.Add (0);
		newFormation.Add (0);		
		m_formationGroups[m_currentSelectedTeam] = newFormation;
		m_teamMenuHandler.SetData(new object[] {m_formationGroups});
		m_teamMenuHandler.RefreshListContent(m_currentSelectedTeam);
	}
	
	/// <summary>
	/// Records the team and slot so UnitSelectedAtEditTeamPage knows where to write.
	/// </summary>
	public void OnFormationSlotClicked(int formationGroup, int formationSlot) {
		m_currentSelectedTeam = formationGroup;
		m_currentSelectedSlot = formationSlot;
		CreateEditTeamPage(m_currentSelectedTeam, m_currentSelectedSlot);
		onCreatePageDone(m_teamSetupPage, m_editTeamPage);
	}	
	
	public void OnFormationSlotHeld(int formationGroups, int formationSlot) {
		
	}
	
	/// <summary>
	/// The chosen team becomes the active formation that must be non-empty; if the check fails, the
	/// page stays open behind the error popup.
	/// </summary>
	public void OnTeamBackButtonPressed(int selectedTeam) {
		m_currentSelectedTeam = selectedTeam;
		if(CheckAndSaveData()) {		
			
			OnSquadPageClosed.InvokeEvent();		
			
			Service.Get<PopupService>().CloseTopestPopup(false);
		} 
		
	}
	
	public void UnitSelectedAtEditTeamPage(uint ID) {	
		
		List<int> currentFormation = m_formationGroups[m_currentSelectedTeam];
		// Example: ID 42 after a click on team 1, slot 3 sets m_formationGroups[1][3] to 42.
		// Convert.ToInt32 throws OverflowException for values above int.MaxValue.
		currentFormation[m_currentSelectedSlot] = System.Convert.ToInt32(ID);
		

		CreateTeamSetupPage();
		onCreatePageDone(m_editTeamPage, m_teamSetupPage);
	}

	
	public void TeamSelectedAtQuickEditPage(List<int>team) {	
		// Stores the passed list itself as the selected team, then returns to the setup page.
		m_formationGroups[m_currentSelectedTeam] = team;
		
		CreateTeamSetupPage();
		onCreatePageDone(m_quickTeamEditPage, m_teamSetupPage);
	}
}
