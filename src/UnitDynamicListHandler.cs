/*
 * Builds the scroll list of the player's units and rebuilds it on enable or when any of five
 * screens raises BACK_TO_ALL. Refresh clears the list and copies the units in, and on screen 1 it
 * keeps only units that can still evolve. It sorts them by the chosen order, or by ascending ID in
 * a tutorial, appends a null add-on entry, sets disable flags and hands each item its data. Sort
 * and _Sort step to the next order, keeping the null entry out of the sort. Refresh and _Sort
 * raise the static UPDATE_UNIT event, and RESET_POS when it has listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;


public class UnitDynamicListHandler : DynamicListHandler<Unit>
{
    [SerializeField] private UILabel m_sortlabel;
	[SerializeField] private UILabel m_countlabel;

    private Vector4 m_clipRange;
    private Vector3 m_initialPos;

    /// <summary>
    /// Never assigned here, so it stays null. The entry appended for it is the add-on slot, which
    /// ProcessTutorial and SetTutorialArrowPosition recognise by that null.
    /// </summary>
    private Unit m_addbutton;
    private TutorialService m_service;

    private bool tutorial;

    /// <summary>
    /// One flag is appended for each appended entry and passed to items in Init. In a tutorial
    /// every entry but the added unit is flagged.
    /// </summary>
    private List<bool> m_disableList = new List<bool>();
    private int m_lastChoice;

    public int screen;

    public OrderType LastSortOrder
    {
        get { return (OrderType) m_lastChoice; }   
    }

    public static GalnovoAction UPDATE_UNIT;
	public static GalnovoAction RESET_POS;
	
    public override void OnEnable()
    {
        base.OnEnable();
        // Any of these five back events triggers a full Refresh.
        PanelControl.BACK_TO_ALL += OnBack;
        UnitEvolve.BACK_TO_ALL += OnBack;
        UnitEnhanceControlLayer.BACK_TO_ALL += OnBack;
        UnitAllControlLayer.BACK_TO_ALL += OnBack;
        UnitSellControlLayer.BACK_TO_ALL += OnBack;

        m_service = EvbeDor.Service.Get<TutorialService>();

        // Tutorial mode means the evolve step on screen 1 or the level-up step on screen 2. It
        // switches sorting to ascending ID and enables the entry flags.
        if ((m_service.CurrentTutorialStep == TutorialService.TUTORIALSTEP.EVOLVE && screen == 1) || (m_service.CurrentTutorialStep == TutorialService.TUTORIALSTEP.LEVELUP && screen == 2))
        {
            tutorial = true;
        }
        else
        {
            tutorial = false;
        }

        Refresh();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        PanelControl.BACK_TO_ALL -= OnBack;
        UnitEvolve.BACK_TO_ALL -= OnBack;
        UnitEnhanceControlLayer.BACK_TO_ALL -= OnBack;
        UnitAllControlLayer.BACK_TO_ALL -= OnBack;
        UnitSellControlLayer.BACK_TO_ALL -= OnBack;
        m_disableList.Clear();
    }


    
    private void Start()
    {
        UIPanel uiPanel = this.GetComponent<UIPanel>();

        if (uiPanel)
            m_clipRange = new Vector4(uiPanel.clipRange.x, uiPanel.clipRange.y, uiPanel.clipRange.z, uiPanel.clipRange.w);

        m_initialPos = this.transform.localPosition;
    }

    void ProcessTutorial()
    {
        if (tutorial && m_service.AddedSquadUnit != null)
        {
            for (int i = 0; i < m_objectList.Count; i++)
            {
                // The null add-on entry is disabled too, so only the unit the tutorial added stays
                // usable.
                if (m_objectList[i] == null)
                {
                    m_disableList[i] = true;
                    continue;
                }
                if (m_objectList[i].ID == m_service.AddedSquadUnit.ID)
                {
                    m_disableList[i] = false;
                    continue;
                }
                else
                {
                    m_disableList[i] = true;
                    continue;
                }
            }
        }
    }

    public void SetTutorialArrowPosition()
    {
        for (int i = 0; i < m_objectList.Count; i++)
        {
            if (m_objectList[i] == null) //add on
            {
                continue;
            }
            // Uses the same index into m_createdItems, so created item i must show entry i.
            if (m_objectList[i].ID == m_service.AddedSquadUnit.ID)
            {
                m_service.ArrowPosition = m_createdItems[i].transform.position;
                continue;
            }
        }
    }

	protected override void LocalCreateList(Dictionary<string, Unit> objTable, bool loop, ListType type)
	{
        foreach (KeyValuePair<string, Unit> pair in objTable)
        {
            Unit data = pair.Value;

            // On screen 1 a unit whose meta data has NextEvolve 0 is left out.
            if ((screen == 1) && (data.getMetaUnit().NextEvolve == 0))
            {
				continue;
			}

            m_objectList.Add(data);
            m_disableList.Add(false);
		}

        // Visible slots are visible rows times columns. With 16 slots and 10 units it asks for 11
        // entries and 11 items, one more for the add-on slot. With 30 units it asks for 30 entries
        // and 16 items.
        m_objcount = m_visibleRowCol*m_maxCol;
	
		if(m_objcount >= m_objectList.Count)
		{
			m_objcount = m_objectList.Count;
            CreateList(m_objectList.Count + 1, m_objcount + 1, m_gap, m_maxCol, type, loop);
		}
		else
		{
            CreateList(m_objectList.Count, m_objcount, m_gap, m_maxCol, type, loop);
		}
    }

    private void OnBack(params object[] data)
    {
        Refresh();
    }

    public void Refresh()
    {
        D.Warn("************REFRESH************");

		// Listeners are told to reset position before the list is emptied and rebuilt.
		if(RESET_POS != null)
			RESET_POS.InvokeEvent();
		
		m_objectList.Clear();
		
		ClearList();
		LocalCreateList(GameUtility.GetGamePlayer().GetAllUnits(), false, ListType.Vertical);

        // Tutorial order puts the lowest IDs first, ignoring the chosen sort.
        if (tutorial)
        {
            m_objectList.Sort(new SortUnitByOld());
        }
        else
        {
            SortListOrder(m_lastChoice);
        }

        D.Warn("***********ADD ON BUTTON REMOVED***********");
		m_objectList.Add(m_addbutton);
        m_disableList.Add(false);

        // Flags are set after sorting, so they are indexed by each entry's final position.
        ProcessTutorial();

        Init();

		if (m_countlabel != null)
		{
			GamePlayer player = GameUtility.GetGamePlayer();
			m_countlabel.text = string.Format("{0}/{1}", player.units.Count, player.GetTotalUnitInventoryCapacityCap());
		}
		UPDATE_UNIT.InvokeEvent();
    }

    private void SortListOrder(int order)
    {
        // An order outside the seven handled cases leaves the list unsorted, and the label shows
        // only the prefix.
        string ord = string.Empty;

        switch ((OrderType)order)
        {
            case OrderType.NEW:
                m_objectList.Sort(new SortUnitByNew());
                ord = "NEW";
                break;

            case OrderType.LEVEL:
                m_objectList.Sort(new SortUnitByLevel());
                ord = "LEVEL";
                break;

            case OrderType.HP:
                m_objectList.Sort(new SortUnitByHP());
                ord = "HP";
                break;

            case OrderType.RARITY:
                m_objectList.Sort(new SortUnitByRarity());
                ord = "RARITY";
                break;

            case OrderType.COST:
                m_objectList.Sort(new SortUnitByCost());
                ord = "COST";
                break;

            case OrderType.ATK:
                m_objectList.Sort(new SortUnitByAtk());
                ord = "ATK";
                break;

            case OrderType.RECOVERY:
                m_objectList.Sort(new SortyUnitByRecovery());
                ord = "RECOVERY";
                break;
        }

        m_lastChoice = order;

        if (m_sortlabel != null)
        {
            m_sortlabel.text = Text.Get("BM_USL_SORT") + " " + ord;
        }
    }

	private void Sort()
	{
        // Example: from 6 it becomes 7 and wraps to 0, so the orders cycle through seven values.
        m_lastChoice++;

        if (m_lastChoice == 7)
        {
            m_lastChoice = 0;
        }

        // The comparers read members of every unit, so the null add-on entry is taken out before
        // sorting and appended again after.
        if (m_objectList.Remove(m_addbutton))
        {
            D.Warn("***********ADD ON BUTTON REMOVED***********");
        }

        SortListOrder(m_lastChoice);

        D.Warn("***********ADD ON BUTTON ADDED***********");

        m_objectList.Add(m_addbutton);

        // Only the existing items are redrawn with the new order; the list is not rebuilt.
        RefreshItemList();
    }

    private IEnumerator _Sort()
	{
        // Waits until the old items are cleared, then rebuilds from the player's units, sorts and
        // reinitialises every item.
        yield return this.StartTask(ClearListTask()).UntilDone;

        if (RESET_POS != null)
            RESET_POS.InvokeEvent();

        m_objectList.Clear();

		LocalCreateList(GameUtility.GetGamePlayer().GetAllUnits(), false, ListType.Vertical);
		
		m_lastChoice++;

        if (m_lastChoice == 7)
        {
            m_lastChoice = 0;
        }

        if (m_objectList.Remove(m_addbutton))
        {
            D.Warn("***********ADD ON BUTTON REMOVED***********");
        }

        SortListOrder(m_lastChoice);

        D.Warn("***********ADD ON BUTTON ADDED***********");

        m_objectList.Add(m_addbutton);
		
        Init();
		
		UPDATE_UNIT.InvokeEvent();
    }
	
    protected override void Init()
	{
        for (int i = 0; i < m_objectList.Count; i++)
		{
            // Each item gets its unit (null for the add-on slot), the sort order index, its own
            // flag and the whole flag list.
            InitItemData(i, i, new object[] { m_objectList[i], m_lastChoice, m_disableList[i], m_disableList });
        }
    }

    private void RefreshItemList()
    {
        for (int i = 0; i < m_createdItems.Count; i++)
        {
            m_createdItems[i].GetComponent<UnitScrollListItem>().RefreshItemData(m_lastChoice);
        }
    }
}

/// <summary>
/// Ascending by ID, used for tutorial order.
/// </summary>
class SortUnitByOld : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.ID > rhs.ID)
        {
            return 1;
        }
        else if (lhs.ID < rhs.ID)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}


/// <summary>
/// Descending by ID, the reverse of SortUnitByOld.
/// </summary>
class SortUnitByNew : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.ID > rhs.ID)
        {
            return -1;
        }
        else if (lhs.ID < rhs.ID)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}

/// <summary>
/// Like the comparers below, it returns a positive value when the left value is smaller, so higher
/// values come first. For levels 5 and 3 Compare returns -1, so the level-5 unit comes first.
/// </summary>
class SortUnitByLevel : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        int lhsLevel = lhs.GetCurrentLevel();
        int rhsLevel = rhs.GetCurrentLevel();

        if (lhsLevel < rhsLevel)
        {
            return 1;
        }
        else if (lhsLevel > rhsLevel)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}

class SortUnitByHP : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.GetTotalHP() < rhs.GetTotalHP())
        {
            return 1;
        }
        else if (lhs.GetTotalHP() > rhs.GetTotalHP())
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}

class SortUnitByRarity : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.getMetaUnit().RarityTier < rhs.getMetaUnit().RarityTier)
        {
            return 1;
        }
        else if (lhs.getMetaUnit().RarityTier > rhs.getMetaUnit().RarityTier)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}

class SortUnitByCost : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.getMetaUnit().Cost < rhs.getMetaUnit().Cost)
        {
            return 1;
        }
        else if (lhs.getMetaUnit().Cost > rhs.getMetaUnit().Cost)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}

class SortUnitByAtk : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.GetTotalAttack() < rhs.GetTotalAttack())
        {
            return 1;
        }
        else if (lhs.GetTotalAttack() > rhs.GetTotalAttack())
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}

/// <summary>
/// Descending by total recovery. Ties compare 0, and List.Sort keeps no fixed order among them.
/// </summary>
class SortyUnitByRecovery : IComparer<Unit>
{
    public int Compare(Unit lhs, Unit rhs)
    {
        if (lhs.GetTotalRecovery() < rhs.GetTotalRecovery())
        {
            return 1;
        }
        else if (lhs.GetTotalRecovery() > rhs.GetTotalRecovery())
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}
