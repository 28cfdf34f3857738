/*
 * Builds the scrolling list of units the player can place in the squad slot: every owned unit not
 * already in the selected formation, sorted, with a null entry at the front. Start runs Refresh
 * once. Sort rebuilds the list in a task, moves on to the next sort order and raises UPDATE_UNIT
 * so the items reload their units. During the squad setup tutorial step, every entry except the
 * tutorial's unit is passed to the items as disabled, and so is the front entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class handles the creation of the dynamic list by creating and sorting it. 
/// It also handles the tutorial logic.
/// </summary>
public class SquadDynamicListHandler : DynamicListHandler<Unit>
{
    [SerializeField]
    private UILabel m_sortlabel;

    [SerializeField]
    private UILabel m_countlabel;

    private Vector4 m_clipRange;
    private Vector3 m_initialPos;
    private TutorialService m_service;
    /// <summary>
    /// Sort order last applied; Sort cycles it through 0 to 6, and it is passed to every item.
    /// </summary>
    private int m_lastChoice;

    public static GalnovoAction UPDATE_UNIT;

    public static GalnovoAction RESET_POS;

    /// <summary>
    /// Per-entry disabled flags, read by index alongside m_objectList.
    /// </summary>
    private List<bool> m_disableList = new List<bool>();

    public override void OnEnable()
    {
        base.OnEnable();

    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    private void Start()
    {
        UIPanel panel = base.GetComponent<UIPanel>();
        if (panel)
        {
            m_clipRange = new Vector4(panel.clipRange.x, panel.clipRange.y, panel.clipRange.z, panel.clipRange.w);
        }

        m_initialPos = base.transform.localPosition;
        Refresh();
    }

    private void ProcessTutorial()
    {
        m_service = EvbeDor.Service.Get<TutorialService>();
        // Outside the squad setup step the flags are left as they are, and null entries keep
        // theirs in every case.
        if (m_service.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP)
        {
            for (int i = 0; i < m_objectList.Count; i++)
            {
                if (m_objectList[i] == null)
                { continue; }
                if (m_objectList[i].ID == m_service.AddedSquadUnit.ID)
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

    private void CreateDynamicSquadList()
    {
        Dictionary<string, Unit> units = GameUtility.GetGamePlayer().GetAllUnits();
        List<Unit> unitsinsquad = GameUtility.GetGamePlayer().GetSelectedFormation();
        foreach (KeyValuePair<string, Unit> pair in units)
        {
            Unit unit = pair.Value;
            int i = 0;
            // Scans the formation for the same ID. i reaches the end only when no slot holds this
            // unit, and the test compares it with SquadSetup.TEAM_SIZE, so the formation list is
            // expected to have that many entries.
            while (i < unitsinsquad.Count)
            {
                if (unitsinsquad[i] != null)
                {
                    if (unit.ID == unitsinsquad[i].ID)
                    {
                        D.Warn("Found Unit: " + i);
                        break;
                    }
                }
                i++;
            }
            if (i == SquadSetup.TEAM_SIZE)
            {
                m_objectList.Add(unit);
                m_disableList.Add(false);
            }
        }

        // Items to create: one row more than the visible rows, clamped to the list length.
        // Example: 4 visible rows of 3 columns give 15, but 10 units give 10.
        m_objcount = ((m_visibleRowCol + 1) * m_maxCol);
        m_objcount = m_objcount > m_objectList.Count ? m_objectList.Count : m_objcount;
        D.Warn("*******OBJECT COUNT: " + m_objcount);
        if (m_objcount >= m_objectList.Count)
        {
            m_objcount = m_objectList.Count;
        }
        // Both counts get one extra for the null entry that Refresh puts at the front.
        this.CreateList(m_objectList.Count + 1, m_objcount + 1, m_gap, m_maxCol, ListType.Vertical, false);

    }

    private void Refresh()
    {
        m_objectList.Clear();
        ClearList();
        CreateDynamicSquadList();
        // Order 0 is applied on every Refresh, and the null entry is added after sorting so it
        // stays first.
        SortListOrder(0);

        if (m_objectList.Count == 0)
        {
            m_objectList.Add(null);
            m_disableList.Add(false);
            m_objcount++;
        }
        else
        {
            m_objectList.Insert(0, null);
            m_disableList.Insert(0, false);
            m_objcount++;
        }
        // ProcessTutorial must run before Init, since it is where m_service is fetched and Init
        // reads it.
        ProcessTutorial();
        Init();
        if (m_countlabel != null)
        {
            GamePlayer player = GameUtility.GetGamePlayer();
            // Shows owned units against inventory capacity, for example 45/100.
            m_countlabel.text = string.Format("{0}/{1}", player.units.Count, player.GetTotalUnitInventoryCapacityCap());
        }
    }

    private void SortListOrder(int order)
    {
        string sorttype = string.Empty;

        // An order outside these cases leaves the list unsorted and the label with no sort name.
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
            m_sortlabel.text = "SORTED BY " + sorttype;
        }
    }

    private void Sort()
    {

        this.StartTask(this._Sort());
    }

    private IEnumerator _Sort()
    {
        // Waits for the old items to be cleared before the list is rebuilt.
        yield return this.StartTask(this.ClearListTask()).UntilDone;
        if (RESET_POS != null)
        {
            RESET_POS();
        }
        m_objectList.Clear();
        CreateDynamicSquadList();
        // Moves to the next of the seven orders, wrapping from 6 back to 0.
        m_lastChoice++;
        if (m_lastChoice == 7)
        { m_lastChoice = 0; }
        // Remove returns true only if a null entry was found; the count is then lowered before a
        // single null is put back at the front.
        if (m_objectList.Remove(null))
        {
            D.Warn("***********ADD ON BUTTON REMOVED***********");
            m_objcount--;
        }
        SortListOrder(m_lastChoice);

        D.Warn("***********ADD ON BUTTON ADDED***********");
        m_objectList.Insert(0, null);
        m_objcount++;
        ProcessTutorial();
        Init();
        // Lets each SquadDragContent reload its unit from its list item after the rebuild.
        if (UPDATE_UNIT != null)
        {
            UPDATE_UNIT();
        }
    }

    protected override void Init()
    {
        if (m_service.CurrentTutorialStep == TutorialService.TUTORIALSTEP.SQUADSETUP)
        {
            // In the tutorial step the front null entry is disabled, whatever ProcessTutorial set
            // for it.
            m_disableList[0] = true;
            for (int i = 0; i < m_objcount; i++)
            {
                D.Warn(string.Format(" Index: {0}, Disable: {1}", i, m_disableList[i]));
                // Each item gets its unit, the sort order and its disabled flag.
                this.InitItemData(i, i, new object[]
			{
				m_objectList[i], m_lastChoice, m_disableList[i]
                    
			});
            }
        }
        else
        {
            D.Warn(string.Format("ObjectList Count: {0}, objcount: {1} ", m_objectList.Count, m_objcount));
            for (int i = 0; i < m_objcount; i++)
            {
                this.InitItemData(i, i, new object[]
			{
				m_objectList[i], m_lastChoice, false
                    
			});
            }
        }
        
        
        

    }

    public override void InitItemData(int index, int itemId, params object[] data)
    {
        m_createdItems[index].GetComponent<DynamicListItem<Unit>>().SetData(data);
        // Sets the item's data first, then lays it out at its index using the full entry count,
        // the created count and the column count.
        m_createdItems[index].GetComponent<DynamicListItem<Unit>>().InitItem(m_startPos, index, m_objectList.Count, m_displayCount, m_maxCol, m_size, m_listType, m_loop);
    }
}
