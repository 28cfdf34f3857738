/*
 * Shows the player's units one at a time in a horizontal pager driven by DragSnapHandler. It
 * reuses at most three nodes, each keyed by its unit's list index modulo m_creatednodes. OnDisplay
 * stores the chosen unit and sort order. Start then sorts the units, finds the chosen unit's
 * index, copies the index and count into the handler, and lays out nodes around it. After each
 * handler move, OnMoveEnd updates the index and rebinds the node that left view to the unit on the
 * far side. It then refreshes the info panel, arrows and lock icon and runs the drop animation.
 * Arrows call OnSquadShift, and every frame CheckLoading hides the arrows while any node is
 * loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;

public class UnitDetailListControl : MonoBehaviour
{
    [SerializeField]
    float m_timeinterval = 0.5f;

    [SerializeField]
    GameObject m_listitem;
    [SerializeField]
    GameObject m_infobox;
    [SerializeField]
    GameObject[] m_button;

    [SerializeField]
    UIButtonAction m_lockaction;
    [SerializeField]
    UISprite m_lock;
    [SerializeField]
    UnitDetailInfo m_unitinfo;
    [SerializeField]
    DragSnapHandler m_dragSnapHandler;

    /// <summary>
    /// Position of the shown unit in m_units; m_dragSnapHandler.m_moveCount is kept equal to it.
    /// </summary>
    int m_currentindex;
    int m_increment;
    Unit m_currentUnit;
    OrderType m_sortorder;

    /// <summary>
    /// m_locked and m_locked2 are set while an arrow shift or drop animation runs; OnSquadShift
    /// refuses input while either is set.
    /// </summary>
    private bool m_updating;
    private bool m_locked;
    private bool m_locked2;
	private bool m_isloading;
    int m_count;

    /// <summary>
    /// Clamped to the unit count in CreateUnitNodes; node keys and recycling both use it as the
    /// modulus.
    /// </summary>
    int m_creatednodes = 3;
    ChangeAlpha[] m_alphachanger = new ChangeAlpha[3];
    List<Unit> m_units = new List<Unit>();
    Dictionary<int, GameObject> m_unitnodes;
    Queue<GameObject> m_nodePool;
    Task[] m_taskreference = new Task[3];
    /// <summary>
    /// One screen width along x. Start gives the handler the same cell distance, so one page of
    /// scrolling equals one node spacing.
    /// </summary>
    readonly Vector3 NODE_OFFSET = new Vector3(EvbeDorUtilities.RootScreenWidth(),0,0);

	void OnEnable()
	{
		DragSnapHandler.MOVE_END += OnMoveEnd;
		DragSnapHandler.onDragStarted += OnDragStarted;
		DragSnapHandler.onDragFinished += OnDragFinished;


		// OnDisplay has to receive its unit and sort order before Start, because Start reads them.
		UnitAllControlLayer.VIEW_UNITS += OnDisplay;
	}

	void OnDisable()
	{
		DragSnapHandler.MOVE_END -= OnMoveEnd;
		DragSnapHandler.onDragStarted -= OnDragStarted;
		DragSnapHandler.onDragFinished -= OnDragFinished;


		UnitAllControlLayer.VIEW_UNITS -= OnDisplay;
	}

	void Awake()
	{
        // The lock button stays hidden until the tutorial has passed DISPLAY_UNIT.
        TutorialService TS = Service.Get<TutorialService>();
        if (TS.CurrentTutorialStep <= TutorialStep.DISPLAY_UNIT)
        {
            m_lockaction.gameObject.SetActive(false);
        }
    }

	// Use this for initialization
	void Start () 
	{
        // The cell width must be set before any drag so that snapping lines up with the node
        // spacing.
        m_dragSnapHandler.m_moveCellDis = EvbeDorUtilities.RootScreenWidth();
        m_nodePool = new Queue<GameObject>();
		updateUnits();
	}

    // Update is called once per frame
    void Update()
    {
        CheckLoading();
    }

    bool CheckLoading()
    {
        bool value = false;
        // Returns true as soon as one node is loading.
        foreach (KeyValuePair<int, GameObject> p in m_unitnodes)
        {
            UnitDetailDisplay unitdetaildisplay = p.Value.GetComponent<UnitDetailDisplay>();
            if (unitdetaildisplay.IsLoading)
            {
                value = true;
                break;
            }
        }

        LockInput(value);

        return value;
    }

    void LockInput(bool value)
    {
        // Arrows are shown first, then DisplayArrowButtons hides whichever one points past an end
        // of the list.
        m_button[0].SetActive(!value);
        m_button[1].SetActive(!value);
        DisplayArrowButtons();
    }

    // makes sure that each unit creates it's own node. All these have to be created before seeing the unit screen  
    void updateUnits()
    {
        Dictionary<string, Unit> units = GameUtility.GetGamePlayer().GetAllUnits();
        // The list is rebuilt from the player's units each time, then sorted so indices match the
        // page order.
        m_units.Clear();

        foreach (KeyValuePair<string, Unit> p in units)
        {
            m_units.Add(p.Value);
        }

        SortListOrder(m_sortorder);


        if (m_currentUnit != null)
        {
            // Looks up by ID. If no unit is chosen, the index stays where it was, which is 0 at
            // first.
            m_currentindex = m_units.FindIndex((Unit unit) => { return unit.ID == m_currentUnit.ID; });
            m_dragSnapHandler.m_moveCount = m_currentindex;
        }

        m_dragSnapHandler.m_listsize = m_units.Count;

        CreateUnitNodes();

        DisplayArrowButtons();

        OnLockDisplay();
    }

    void OnLockDisplay() {
        if (m_lock != null)
        {
            if (m_currentUnit.is_locked)
            {
                m_lock.spriteName = "locked_icon";
            }
            else
            {
                m_lock.spriteName = "unlocked_icon";
            }
        }
    }

    // checks for arrow indexs indexes
    void DisplayArrowButtons()
    {
        // Only hides buttons; LockInput is what shows them again.
        if (m_currentindex == 0)
        {
            m_button[0].SetActive(false);
        }

        if (m_currentindex == m_units.Count - 1)
        {
            m_button[1].SetActive(false);
        }
    }

	// calculates the index of the node to be created based on the currentindex. if you are on right side of the list, depending on the node index it will calculate the 
	// starting position which is nextindex
    void CreateUnitNodes()
    {

        // Nodes already placed go back to the pool hidden, and are rebuilt from scratch for the
        // current index.
        if (m_unitnodes == null)
        {
            m_unitnodes = new Dictionary<int, GameObject>();
        }

        if (m_unitnodes.Count > 0)
        {
            foreach (KeyValuePair<int, GameObject> p in m_unitnodes)
            {
                p.Value.SetActive(false);
                m_nodePool.Enqueue(p.Value);
            }

            m_unitnodes.Clear();
        }

        // Example: with two units only two nodes are made.
        m_creatednodes = m_creatednodes > m_units.Count ? m_units.Count : m_creatednodes;

        if (m_currentindex == 0)
        {

            // At the start of the list, units 0 to n-1 go at 0 to n-1 screen widths, and each key
            // is its index.
            for (int i = 0; i < m_creatednodes; i++)
            {
                GameObject node = getNode(m_units[i]);
                node.transform.localPosition += i * NODE_OFFSET;
                m_unitnodes.Add(i, node);
            }

            m_unitnodes[0].GetComponent<UnitDetailDisplay>().ShowPrefab = true;
        }
        else if (m_currentindex > 0 && m_currentindex < m_units.Count - 1)
        {
            // In the middle, the current unit sits at the template position with neighbours one
            // screen either side. Example: index 4 gives keys 1, 0 and 2.
            int currentNode = m_currentindex % m_creatednodes;
            GameObject node = getNode(m_units[m_currentindex]);


            if (node != null)
            {
                m_unitnodes.Add(currentNode, node);
                m_unitnodes[currentNode].GetComponent<UnitDetailDisplay>().ShowPrefab = true;
            }

            currentNode = (m_currentindex - 1) % m_creatednodes;
            node = getNode(m_units[m_currentindex - 1]);


            if (node != null)
            {
                node.transform.localPosition -= NODE_OFFSET;
                m_unitnodes.Add(currentNode, node);
            }

            currentNode = (m_currentindex + 1) % m_creatednodes;
            node = getNode(m_units[m_currentindex + 1]);

            if (node != null)
            {
                node.transform.localPosition += NODE_OFFSET;
                m_unitnodes.Add(currentNode, node);
            }


        }
        else if (m_currentindex == m_units.Count - 1)
        {
            // At the end, the last n units go at -(n-1) to 0 screens. Example: 5 units and index 4
            // give bound 2, so units 2, 3 and 4 get keys 2, 0 and 1, and key 1 shows.
            int modulargap;
            int bound = 0;
            if (m_units.Count >= m_creatednodes)
            {
                modulargap = m_creatednodes;
                bound = m_units.Count - m_creatednodes;
            }
            else
            {
                modulargap = m_units.Count;
            }

            for (int i = 0; i < modulargap; i++)
            {
                GameObject node = getNode(m_units[i + bound]);
                node.transform.localPosition += (i - modulargap + 1) * NODE_OFFSET;
                m_unitnodes.Add((i + bound) % modulargap, node);
            }
            m_unitnodes[(modulargap - 1 + bound) % modulargap].GetComponent<UnitDetailDisplay>().ShowPrefab = true;
        }
        else
        {
            D.Error("Unable to find item ");
        }

        DisplayInfo();

        // The template node is hidden; only its copies are shown.
        m_listitem.SetActive(false);

    }

    void SortListOrder(OrderType order)
    {
        string text = string.Empty;

        // Any other value leaves the list in the order it was read from the dictionary.
        switch (order)
        {
            case OrderType.NEW:
                m_units.Sort(new SortUnitByNew()); ;
                text = "NEW";
                break;
            case OrderType.LEVEL:
                m_units.Sort(new SortUnitByLevel()); ;
                text = "LEVEL";
                break;
            case OrderType.HP:
                m_units.Sort(new SortUnitByHP());
                text = "HP";
                break;
            case OrderType.RARITY:
                m_units.Sort(new SortUnitByRarity());
                text = "RARITY";
                break;
            case OrderType.COST:
                m_units.Sort(new SortUnitByCost());
                text = "COST";
                break;
            case OrderType.ATK:
                m_units.Sort(new SortUnitByAtk());
                text = "ATK";
                break;
            case OrderType.RECOVERY:
                m_units.Sort(new SortyUnitByRecovery());
                text = "RECOVERY";
                break;
        }


    }

    IEnumerator FadeOut()
    {
		// If m_isloading is set, waits one frame before starting.
		if(m_isloading)
		{
		yield return null;
		}
        ParallelTasks ptask = new ParallelTasks(this);
		m_locked = true;
        // Every node except the current one fades out at the same time, with m_locked held until
        // all have finished.
        int current = m_currentindex % m_creatednodes;
        foreach (KeyValuePair<int, GameObject> units in m_unitnodes)
        {
            if (units.Key != current)
            {
                D.Warn(" Fading Out Index: " + units.Key);
                ptask.addTask(new Task(this, GameGUIUtility.FadeOut(m_timeinterval, units.Value.GetComponentInChildren<ChangeAlpha>()), true));
            }
        }

        ptask.Start();
        yield return ptask.UntilDone;
		m_locked = false;
    }

    IEnumerator DropFlow()
    {
		if(m_isloading)
		{
		yield return null;
		}
		m_locked = true;
		m_locked2 = true;
		LockInput(true);
        int current = m_currentindex % m_creatednodes;
        GameObject nodeactive = null;

        // Hides every node, then shows only the current one and waits for its display flow,
        // holding both locks and the input lock throughout.
        foreach (KeyValuePair<int, GameObject> units in m_unitnodes)
        {
            if (units.Key == current)
            {
                nodeactive = units.Value;
            }

            units.Value.SetActive(false);
        }

        if (nodeactive != null)
        {
            nodeactive.SetActive(true);
            yield return this.StartTask(nodeactive.GetComponent<UnitDetailDisplay>().displayPrefabFlow()).UntilDone;
        }
		m_locked2 = false;
		m_locked = false;
		LockInput(false);


    }

    void DisplayInfo()
    {
        int idx = m_currentindex % m_creatednodes;
        // The info panel is bound to the unit at the current index.
        Unit unitdata = m_units[m_currentindex];
        m_unitinfo.UnitData = unitdata;
        m_unitinfo.DisplayData();
    }

    void SetLock()
    {
        // Flips the stored flag on the current unit and updates the icon to match.
        m_currentUnit.is_locked = !m_currentUnit.is_locked;
        OnLockDisplay();
    }

    void OnDisplay(params object[] data)
    {
        // data[0] must be a Unit and data[1] a boxed int that converts to OrderType.
        m_currentUnit = (Unit)data[0];
        m_sortorder = (OrderType)(int)data[1];
    }

    void OnMoveEnd(params object[] data)
    {
		
		
        m_increment = (int)data[0];

        // The index is moved by the signed cell count from the handler and clamped at 0 below.
        m_currentindex += m_increment;

        if (m_currentindex < 0)
        {
            m_currentindex = 0;
        }
		
		D.Warn(string.Format("Increment: {0}, CurrentIndex: {1}, UnitCount: {2}",m_increment, m_currentindex, m_units.Count));
        // Moving right past index 1, the node holding the unit two behind has key (index+1) mod 3.
        // It is rebound to the next unit and moved three cells ahead. Example: reaching index 2
        // moves unit 0's node from 0 to 3 screens as unit 3.
        if (m_increment > 0 && m_currentindex > 1 && m_currentindex < m_units.Count - 1)
        {
            int unitpostion = (m_currentindex + 1) % m_creatednodes;
			D.Warn(string.Format("*****************CURRENT INDEX TO RIGHT: {0}, NODEINDEX: {1} UNITCOUNT: {2} **************************",m_currentindex, unitpostion, m_units.Count));
            GameObject node = m_unitnodes[unitpostion];
            Unit unitdata = m_units[m_currentindex + 1];
            updateNode(node, unitdata);
            node.transform.localPosition += m_creatednodes * new Vector3(m_dragSnapHandler.m_moveCellDis, 0, 0);
        }
        else if (m_increment < 0 && m_currentindex > 0 && m_currentindex < m_units.Count - 2)
        {
            int unitpostion = (m_currentindex - 1) % m_creatednodes;
			D.Warn(string.Format("*****************CURRENT INDEX TO LEFT: {0}, NODEINDEX: {1} UNITCOUNT: {2} **************************",m_currentindex, unitpostion, m_units.Count));
            GameObject node = m_unitnodes[unitpostion];
            Unit unitdata = m_units[m_currentindex - 1];
            updateNode(node, unitdata);
            node.transform.localPosition -= m_creatednodes * new Vector3(m_dragSnapHandler.m_moveCellDis, 0, 0);
        }



        DisplayInfo();
        this.StartTask(DropFlow());
        // The current unit is updated from the new index, so the lock icon and later rebuilds
        // follow the page.
        m_currentUnit = m_units[m_currentindex];
        DisplayArrowButtons();
        OnLockDisplay();

    }

    GameObject getNode(Unit unit)
    {
        // A pooled node is reused if there is one, otherwise the template is copied. Parent,
        // position and scale are reset to the template's, so callers add their offsets from the
        // template position.
        GameObject nodeprefab = m_nodePool.Count > 0 ? m_nodePool.Dequeue() : Instantiate(m_listitem) as GameObject;
        nodeprefab.transform.parent = m_listitem.transform.parent;
        nodeprefab.transform.localPosition = m_listitem.transform.localPosition;
        nodeprefab.transform.localScale = m_listitem.transform.localScale;
        nodeprefab.SetActive(true);

        UnitDetailListItem unitlistitem = nodeprefab.GetComponent<UnitDetailListItem>();
        unitlistitem.SetData(unit);
        return nodeprefab;
    }

    void updateNode(GameObject node, Unit unit)
    {

        UnitDetailListItem unitlistitem = node.GetComponent<UnitDetailListItem>();
        unitlistitem.SetData(unit);
        // Only the node being shown keeps ShowPrefab set.
        node.GetComponent<UnitDetailDisplay>().ShowPrefab = false;
    }

    void OnSquadShift(GameObject objClicked)
    {
		D.Warn("************* ARROW BUTTON ************ "+m_locked + " " + m_locked2);
        if (m_locked || m_locked2)
        {
            return;
        }

		m_locked = m_locked2 = true;
        string name = objClicked.name;
        // The clicked button's name is parsed as the signed page step, for example "-1" or "1".
        int increment = int.Parse(name);

        if (m_dragSnapHandler.m_updating)
        {
            return;
        }

        // Stays within 0 to listsize-1. m_moveCount is updated here because Move does not update
        // it; the MOVE_END that follows reaches OnMoveEnd.
        if (m_dragSnapHandler.m_moveCount + increment >= 0 && m_dragSnapHandler.m_moveCount + increment < m_dragSnapHandler.m_listsize)
        {
            m_dragSnapHandler.m_moveCount = m_dragSnapHandler.m_moveCount + increment;
            this.StartTask(m_dragSnapHandler.Move(increment));
        }

    }

    /// <summary>
    /// The info box fades out while any handler is being dragged and fades back in on release.
    /// </summary>
    void OnDragStarted()
    {
        ChangeAlpha changealpha = m_infobox.GetComponent<ChangeAlpha>();
        if (changealpha != null)
        {
            this.StartTask(GameGUIUtility.FadeOut(m_timeinterval, changealpha));
        }
    }

    void OnDragFinished()
    {
        ChangeAlpha changealpha = m_infobox.GetComponent<ChangeAlpha>();
        if (changealpha != null)
        {
            this.StartTask(GameGUIUtility.FadeIn(m_timeinterval, changealpha));
        }
    }
}
