/*
 * Lets the player fill one slot of the selected formation from a unit list, reacting to unit taps
 * and long presses on DragContent items and to slot-choice events from the squad edit handlers.
 * The chosen slot index arrives first through UpdateSquadIndex. A later tap runs OnUnitSelected,
 * which checks the leader rule and the team cost cap through ValidityCheck and writes the unit
 * into the formation. It then saves the formation by ID and recomputes every unit's isInSquad flag
 * before raising ON_CLOSE and closing the top popup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the control class for the squad display. It handles things like dealing with 
/// the DragContent upon clicks, updating the current squad, and making sure units added
/// don't go over the team capcatite.
/// </summary>
public class SquadControlLayer : MonoBehaviour
{
    /// <summary>
    /// Slot of the selected formation that the next tapped unit goes into; slot 0 is treated as the
    /// leader and may not be emptied.
    /// </summary>
    private int m_index;

    private TutorialService m_tutorial;

    [SerializeField]
    private BoxCollider m_box;

    [SerializeField]
    private GameObject m_bg;

    [SerializeField]
    private GameObject m_backbutton;

    public int SquadIndex
    {
        get
        {
            return this.m_index;
        }
        set
        {
            this.m_index = value;
        }
    }

    public static GalnovoAction ON_CLOSE;

    public static GalnovoAction OnClicked;

    /// <summary>
    /// Each subscription here is undone in OnDisable. Removing a fresh delegate still works because
    /// delegates compare by target and method, so the two lists must stay in step.
    /// </summary>
    private void OnEnable()
    {
        DragContent.OnUnitSelected += new GalnovoAction(this.OnUnitSelected);
        DragContent.OnUnitHold += new GalnovoAction(this.OnUnitHold);
        SquadEditHandler.SQUAD_EDIT_SELECT += new GalnovoAction(this.UpdateSquadIndex);
        SquadEditHandler.SQUAD_EDIT_SELECT += new GalnovoAction(this.UpdateBackButton);
        SquadFrameControl.SQUAD_EDIT_SELECT += new GalnovoAction(this.UpdateSquadIndex);
        m_backbutton.SetActive(true);
    }

    private void OnDisable()
    {
        DragContent.OnUnitSelected -= new GalnovoAction(this.OnUnitSelected);
        DragContent.OnUnitHold -= new GalnovoAction(this.OnUnitHold);
        SquadEditHandler.SQUAD_EDIT_SELECT -= new GalnovoAction(this.UpdateSquadIndex);
        SquadEditHandler.SQUAD_EDIT_SELECT -= new GalnovoAction(this.UpdateBackButton);
        SquadFrameControl.SQUAD_EDIT_SELECT -= new GalnovoAction(this.UpdateSquadIndex);
    }

    private void Awake()
    {
        m_tutorial = EvbeDor.Service.Get<TutorialService>();
    }

    private void UpdateBackButton(params object[] dat)
    {
    }

    /// <summary>
    /// data[0] must be the int slot index; an optional bool in data[1] turns the collider and the
    /// background on or off together.
    /// </summary>
    private void UpdateSquadIndex(params object[] data)
    {
        this.SquadIndex = (int)data[0];

        if (data.Length == 2)
        {
            if (m_box != null)
            {
                m_box.enabled = (bool)data[1];
            }
            if (m_bg != null)
            {
                m_bg.SetActive((bool)data[1]);
            }
        }
    }

    /// <summary>
    /// Performs the validity check sum for management cost
    /// </summary>
    /// <param name="currentSquad">Current squad.</param>
    /// <param name="squadindex">Squadindex is the index of the "old" unit being replaced, used for replacment calculation.</param>
    /// <param name="selectedUnit">Selected unit is the unit added on double tap.</param>
    private bool ValidityCheck(List<Unit> currentSquad, int squadindex, Unit selectedUnit)
    {
        // Sums the cost of the squad as it would be after the swap. Example: slots costing 10, 8,
        // empty and 5 give 23; replacing slot 1 (cost 8) with a unit of cost 12 gives 27, which
        // fails against a cap of 25. squadindex must be a valid index into currentSquad.
        int totalcost = 0;

        foreach (Unit unit in currentSquad)
        {
            if (unit != null)
            {
                totalcost += unit.getMetaUnit().Cost;
            }
        }

        if (currentSquad[squadindex] != null)
        {
            totalcost -= currentSquad[squadindex].getMetaUnit().Cost;
        }

        if (selectedUnit != null)
        {
            totalcost += selectedUnit.getMetaUnit().Cost;
        }

        GamePlayer player = GameUtility.GetGamePlayer();

        // A total equal to the cap still passes; only going over it fails.
        if (totalcost > player.getMetaPlayerLevel(player.level).team_capacity_cap)
        {
            return false;
        }
        return true;
    }


    private void OnUnitHold(params object[] data)
    {
        // Long presses open no detail view during the squad setup tutorial step.
        if (m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP)
        {
            return;
        }
        GameUtility.LaunchUnitDetailDisplay((Unit)data[1], null, true, true);
    }

    private void OnUnitSelected(object[] param)
    {
        if (param == null || param.Length < 2)
        {
            D.Warn("Unit not parsed");
            return;
        }

        Unit selectedUnit = (Unit)param[1];
        string BM_SQUAD_ERROR = Text.Get("BM_SQUAD_ERROR");
        string message = string.Empty;
        string BM_SQUAD_ERROR_OK = Text.Get("BM_SQUAD_ERROR_OK");

        // A null unit means emptying the slot, which is refused for the leader slot.
        if (SquadIndex == 0 && selectedUnit == null)
        {
            message = Text.Get("BM_SQUAD_ERROR_LEADER");
            EvbeDor.Service.Get<PopupService>().ShowErrorPopup(BM_SQUAD_ERROR, message, ErrorType.OtherErrors, BM_SQUAD_ERROR_OK, null, true);
            return;
        }

        GamePlayer player = GameUtility.GetGamePlayer();
        List<Unit> squad = player.GetSelectedFormation();
        // Emptying a slot can only lower the cost, so a null unit is written even when the check
        // fails.
        if (ValidityCheck(squad, SquadIndex, selectedUnit) || selectedUnit == null)
        {
            squad[SquadIndex] = selectedUnit;
        }
        else
        {
            message = Text.Get("BM_SQUAD_ERROR_TEAM_CAP");
            EvbeDor.Service.Get<PopupService>().ShowErrorPopup(BM_SQUAD_ERROR, message, ErrorType.OtherErrors, BM_SQUAD_ERROR_OK, null, true);
            return;
        }

        // Saves the formation as unit IDs with 0 for empty slots, the same form that
        // ChangeInsSquadDisplay reads back.
        List<int> list = new List<int>();
        foreach (Unit current in squad)
        {
            if (current != null)
            {
                list.Add((int)current.ID);
            }
            else
            {
                list.Add(0);
            }
        }
        TutorialService service = EvbeDor.Service.Get<TutorialService>();
        // Both branches save the formation; the tutorial branch first advances the tutorial past
        // the squad setup step.
        if (service.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP)
        {
            service.ForwardProgress();
            player.ChangeFormation(player.curr_formation_id, list);
        }
        else
        {
            player.ChangeFormation(player.curr_formation_id, list);
        }
        // Flags are recomputed after the save, so anything reading isInSquad sees the new squad
        // before ON_CLOSE listeners run.
        this.ChangeInsSquadDisplay();
        if (ON_CLOSE != null)
        {
            ON_CLOSE();
        }
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
        
    }

    /// <summary>
    /// Clears isInSquad on every unit, then sets it for each nonzero ID in the first FORMATION_SIZE
    /// entries of every formation. A unit in any formation therefore counts, not only one in the
    /// selected formation. Units are looked up by the string form of their ID in player.units.
    /// </summary>
    private void ChangeInsSquadDisplay()
    {
        List<List<int>> formations = GameUtility.GetGamePlayer().formations;
        GamePlayer player = GameUtility.GetGamePlayer();

        foreach (KeyValuePair<string, Unit> pair in player.GetAllUnits())
        {
            pair.Value.isInSquad = false;
        }

        for (int i = 0; i < formations.Count; i++)
        {
            for (int j = 0; j < BH6Constants.FORMATION_SIZE; j++)
            {
                int unitID = formations[i][j];
                if (unitID != 0)
                {
                    player.units[unitID.ToString()].isInSquad = true;
                }
            }
        }
    }

    private void OnBack()
    {
        // Closes the popup and raises ON_CLOSE, like a successful selection but without changing
        // the formation.
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
        ON_CLOSE();
    }
}
