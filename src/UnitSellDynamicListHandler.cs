/*
 * Builds the scrolling list of the player's units on the sale screen and decides which entries are
 * disabled. OnEnable subscribes to UnitControlLayer's limit events and runs Refresh, which
 * rebuilds the entries, sorts them by the last order, applies the disable rules and then the
 * level-up tutorial rule, and creates the items. When the selection limit is reached or released,
 * only the flags are recomputed and the existing items redrawn. Sort likewise re-sorts in place
 * without rebuilding.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitSellDynamicListHandler : DynamicListHandler<Unit>
{
    [SerializeField]
    private UILabel m_sortlabel;

    [SerializeField]
    private UILabel m_countlabel;

    [SerializeField]
    private bool m_sell;

    private int m_lastChoice;

    private TutorialService m_service;

    /// <summary>
    /// True while the selection limit is reached; it switches ProcessDisableList between its two
    /// rules.
    /// </summary>
    private bool m_maxselected = false;

    public static GalnovoAction UPDATE_UNIT;

    public static GalnovoAction RESET_POS;

    private List<bool> m_disableList = new List<bool>();

    public override void OnEnable()
    {
        base.OnEnable();
        this.m_service = EvbeDor.Service.Get<TutorialService>();
        UnitControlLayer.ON_LIMIT_REACHED += new GalnovoAction(this.DisableOthers);
        UnitControlLayer.ON_LIMIT_OFF += new GalnovoAction(this.ClearDisable);
        m_maxselected = false;
        Refresh();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        UnitControlLayer.ON_LIMIT_REACHED -= this.DisableOthers;
        UnitControlLayer.ON_LIMIT_OFF -= this.ClearDisable;
    }

    private void ClearDisable(params object[] Data)
    {
        m_maxselected = false;
        ProcessDisableList();
        RefreshItemList();
    }

    private void DisableOthers(params object[] data)
    {
        m_maxselected = true;
        ProcessDisableList();
        RefreshItemList();
    }

    private void ProcessTutorial()
    {
        // In the level-up tutorial step only the tutorial's unit stays enabled, overriding the
        // flags set before; null entries are skipped.
        if (m_service.CurrentTutorialStep == TutorialService.TUTORIALSTEP.LEVELUP)
        {
            for (int i = 0; i < m_objectList.Count; i++)
            {
                if (m_objectList[i] == null)
                { continue; }
                if (m_objectList[i].ID == m_service.AddedLevelUnit.ID)
                {
                    m_disableList[i] = false;
                }
                else
                {
                    m_disableList[i] = true;
                }
            }
        }
    }

    private void ProcessDisableList()
    {
        // At the limit every entry is disabled except units already in
        // UnitSelectedList.selectedList, matched by ID.
        if (m_maxselected)
        {

            for (int i = 0; i < m_objectList.Count; i++)
            {
                m_disableList[i] = true;

                foreach (Unit unit in UnitSelectedList.selectedList)
                {
                    if (unit.ID == m_objectList[i].ID)
                    {
                        m_disableList[i] = false;
                        break;
                    }
                }
            }

        }
        else
        {
            for (int i = 0; i < m_objectList.Count; i++)
            {
                // Below the limit, units in a squad or locked are disabled and all others are
                // enabled.
                if (!m_objectList[i].isInSquad && !m_objectList[i].is_locked)
                {
                    m_disableList[i] = false;
                }
                else
                {
                    m_disableList[i] = true;
                }
            }
        }
    }

    private void CreateDynamicSellList()
    {
        Dictionary<string, Unit> units = GameUtility.GetGamePlayer().GetAllUnits();

        foreach (KeyValuePair<string, Unit> pair in units)
        {
            Unit unit = pair.Value;
            //Don't put the details in this list unless its a selling list
            if (unit != UnitSoloDisplay.unitdata || m_sell)
            {
                m_objectList.Add(unit);
            }
            // Units in a squad or locked start disabled.
            if (!unit.isInSquad && !unit.is_locked)
            {
                m_disableList.Add(false);
            }
            else
            {
                m_disableList.Add(true);
            }



        }

        // Items to create: one row more than the visible rows, clamped to the entry count.
        // Example: 3 visible rows of 4 columns give 16, or 9 when there are 9 units.
        m_objcount = (m_visibleRowCol + 1) * m_maxCol;
        m_objcount = m_objcount > m_objectList.Count ? m_objectList.Count : m_objcount;
        this.CreateList(m_objectList.Count, m_objcount, m_gap, m_maxCol, ListType.Vertical, false);

    }

    public void Refresh()
    {
        m_objectList.Clear();
        ClearList();
        // Listeners reset the scroll position before the list is rebuilt.
        if (RESET_POS != null)
        {
            RESET_POS();
        }
        CreateDynamicSellList();
        // Keeps the last chosen order across refreshes; it starts at 0.
        SortListOrder(m_lastChoice);
        ProcessDisableList();
        // ProcessTutorial runs after ProcessDisableList so that the tutorial rule wins.
        ProcessTutorial();
        Init();
        if (m_countlabel != null)
        {
            GamePlayer player = GameUtility.GetGamePlayer();
            m_countlabel.text = string.Format("{0}/{1}", player.units.Count, player.GetTotalUnitInventoryCapacityCap());
        }
    }

    private void SortListOrder(int order)
    {
        string sorttype = string.Empty;
        switch ((OrderType)order)
        {
            case OrderType.NEW:
                m_objectList.Sort(new SortUnitByNew());
                sorttype = "NEW";
                break;
            case OrderType.LEVEL:
                m_objectList.Sort(new SortUnitByLevel());
                sorttype = "LEVEL";
                break;
            case OrderType.HP:
                m_objectList.Sort(new SortUnitByHP());
                sorttype = "HP";
                break;
            case OrderType.RARITY:
                m_objectList.Sort(new SortUnitByRarity());
                sorttype = "RARITY";
                break;
            case OrderType.COST:
                m_objectList.Sort(new SortUnitByCost());
                sorttype = "COST";
                break;
            case OrderType.ATK:
                m_objectList.Sort(new SortUnitByAtk());
                sorttype = "ATK";
                break;
            case OrderType.RECOVERY:
                m_objectList.Sort(new SortyUnitByRecovery());
                sorttype = "RECOVERY";
                break;
        }
        m_lastChoice = order;
        if (m_sortlabel != null)
        {
            m_sortlabel.text = Text.Get("BM_USL_SORT") + " " + sorttype;
        }
    }

    private void Sort()
    {
        // Moves to the next of the seven orders, wrapping from 6 to 0, then re-sorts the existing
        // entries and only redraws the created items.
        m_lastChoice++;

        if (m_lastChoice == 7)
        { m_lastChoice = 0; }
        SortListOrder(m_lastChoice);
        ProcessDisableList();
        RefreshItemList();
    }

    private IEnumerator _Sort()
    {

        // Rebuilding form of Sort: waits for the items to be cleared, resets the position,
        // recreates and re-sorts the entries, then raises UPDATE_UNIT.
        yield return this.StartTask(this.ClearListTask()).UntilDone;
        if (RESET_POS != null)
        {
            RESET_POS();
        }
        m_objectList.Clear();
        CreateDynamicSellList();
        m_lastChoice++;
        if (m_lastChoice == 7)
        { m_lastChoice = 0; }
        SortListOrder(m_lastChoice);
        ProcessDisableList();
        Init();
        UPDATE_UNIT();
        yield break;
    }

    protected override void Init()
    {
        for (int i = 0; i < m_objcount; i++)
        {
            // Each item gets its unit, the sort order, its own flag and the whole flag list.
            this.InitItemData(i, i, new object[]
			{
				m_objectList[i], m_lastChoice,m_disableList[i], m_disableList
			});
        }
    }
    private void RefreshItemList()
    {
        for (int i = 0; i < m_createdItems.Count; i++)
        {
            // Asks each created item to refresh with the current sort order.
            m_createdItems[i].GetComponent<UnitScrollListItem>().RefreshItemData(m_lastChoice);
        }
    }

}
