/*
 * Builds the codex list of every unit in the "unit_stats" meta table in ascending numeric ID
 * order, and feeds the first created items their unit data. Refresh is the entry point: it empties
 * the stored objects and the created list, refills the objects, creates the list, and then runs
 * Init to fill each created item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using EvbeDor;

public class CodexUnitDynamicListHandler : DynamicListHandler<MUnit> {
    private Vector4 m_clipRange;
    private Vector3 m_initialPos;
    public static GalnovoAction RESET_POS;

    public override void OnEnable() {
        base.OnEnable();
    }

    public override void OnDisable() {
        base.OnDisable();
    }

    void Start() {
        UIPanel currentPanel = GetComponent<UIPanel>();

        if (currentPanel) {
            m_clipRange = new Vector4(currentPanel.clipRange.x, currentPanel.clipRange.y, currentPanel.clipRange.z,
                currentPanel.clipRange.w);
        }
        m_initialPos = transform.localPosition;
    }

    protected override void LocalCreateList(Dictionary<string, MUnit> objTable, bool loop, ListType type) {
        List<string> stringList = objTable.Keys.ToList<string>();
        // Keys are parsed as integers before sorting, so "10" comes after "9" rather than before
        // it as a string sort would place it. A key that is not a number throws here.
        List<int> unitIds = stringList.ConvertAll(s => Int32.Parse(s));
        unitIds.Sort();

        foreach(int id in unitIds) {
            // After sorting, each ID is turned back into its key string to fetch the unit from the
            // table.
            m_objectList.Add(objTable[id.ToString()]);
        }

        // One row beyond the visible rows is created so items can be recycled while scrolling. For
        // example, 4 visible rows and 3 columns give (4 + 1) * 3 = 15 items.
        m_objcount = (m_visibleRowCol + 1) * m_maxCol;
        CreateList(m_objectList.Count, m_objcount, m_gap, m_maxCol, type, loop);
    }

    public void Refresh() {
        m_objectList.Clear();
        ClearList();

        EvbeDor.MetaTable<MUnit> meta = (EvbeDor.MetaTable<MUnit>)GameUtility.GetMetaManager().GetMetaTable("unit_stats");
        LocalCreateList(meta.data, false, ListType.Vertical);
        Init();
    }

    protected override void Init() {
        for (int i = 0; i < m_objcount; i++) {
            InitItemData(i, i, m_objectList[i]);
        }
    }

    public override void InitItemData(int index, int itemId, params object[] data) {
        // This branch runs only when the created count equals the number of units. It passes the
        // unit count plus one as the created total instead of going through the base
        // implementation.
        if (m_objcount == m_objectList.Count) {
            m_createdItems[index].GetComponent<DynamicListItem<MUnit>>().SetData(data);
            m_createdItems[index].GetComponent<DynamicListItem<MUnit>>().InitItem(m_startPos, index, m_objectList.Count + 1, m_displayCount, m_maxCol, m_size, m_listType, m_loop);
        }
        else {
            base.InitItemData(index, itemId, data);
        }
    }
}
