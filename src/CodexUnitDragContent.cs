/*
 * Serves as the drag and click behaviour of a codex scroll list item. It stops the parent
 * draggable panel at the ends of a non-looping vertical list, and it opens the unit detail view
 * when a possessed unit is clicked. The list handler supplies the row and layout values through
 * InitDragContent and UpdateIndex. Start caches the panel clip range and the parent's starting
 * position, and OnDragStarted builds its bounds from them. A click loads the unit prefab if
 * needed, hides the codex UI, and restores it when the detail view calls back.
 */
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;
using UnityEngine;

public class CodexUnitDragContent : DragContent {
    /// <summary>
    /// Reads and writes the base class's m_objectData, which Start and UpdateObjectData fill from
    /// the sibling CodexUnitScrollListItem.
    /// </summary>
    public MUnit UnitData {
        get {
            return (MUnit)m_objectData;
        }
        set {
            m_objectData = value;
        }
    }

    [SerializeField]
    private GameObject m_backButton;
    [SerializeField]
    private GameObject m_titleLabel;
    [SerializeField]
    private GameObject m_scrollPanel;
    [SerializeField]
    private GameObject m_background;

    /// <summary>
    /// Copied from the parent UIPanel in Start. Its y is the clip centre and its w is the clip
    /// height, and both are used in the drag bounds.
    /// </summary>
    private Vector4 m_clipRange;
    private int m_currentRow;
    private int m_currentCol;
    private int m_size;
    private int m_displayRowCol;
    private int m_totalCreatedRowCol;
    private ListType m_listtype;
    private bool m_loop;
    /// <summary>
    /// The parent's local position taken in Start. The bounds use this snapshot, while currentPos
    /// uses the parent's live position as it scrolls.
    /// </summary>
    private Vector3 m_parent;

    public void OnEnable() {
        m_draggablePanel = transform.parent.GetComponent<DraggablePanel>();

        if (m_draggablePanel) {
            m_draggablePanel.onDragStarted += OnDragStarted;
        }
    }

    public void OnDisable() {
        // Unsubscribing here keeps repeated enable cycles from adding the handler more than once.
        m_draggablePanel.onDragStarted -= OnDragStarted;
    }

    void Start() {
        UIPanel currentPanel = transform.parent.GetComponent<UIPanel>();

        if (currentPanel) {
            m_clipRange = new Vector4(currentPanel.clipRange.x, currentPanel.clipRange.y, currentPanel.clipRange.z,
                currentPanel.clipRange.w);
        }

        CodexUnitScrollListItem codexUnitScrollListItem = GetComponent<CodexUnitScrollListItem>();
        if(codexUnitScrollListItem != null) {
            m_objectData = codexUnitScrollListItem.m_MUnit;
        }

        m_parent = transform.parent.localPosition;
    }

    public void InitDragContent(int currentRow, int currentCol, int displayRowCol, int totalCreatedRowCol, int size,
        ListType type, bool loop) {
        m_currentRow = currentRow;
        m_currentCol = currentCol;
        m_displayRowCol = displayRowCol;
        m_totalCreatedRowCol = totalCreatedRowCol;
        m_listtype = type;
        m_loop = loop;
        m_size = size;
    }

    /// <summary>
    /// Called when the item is recycled to a new slot, so the first-row and last-row checks in
    /// OnDragStarted test the right row.
    /// </summary>
    public void UpdateIndex(int currentRow, int currentCol) {
        m_currentCol = currentCol;
        m_currentRow = currentRow;
    }

    /// <summary>
    /// The data arguments are ignored. The unit is re-read from the sibling list item, which the
    /// handler is expected to have updated before this call.
    /// </summary>
    public void UpdateObjectData(params object[] data) {
        CodexUnitScrollListItem codexUnitScrollListItem = GetComponent<CodexUnitScrollListItem>();
        if(codexUnitScrollListItem != null) {
            m_objectData = codexUnitScrollListItem.m_MUnit;
        }
    }

    private void OnDragStarted() {
        if (!m_loop) {
            if (m_listtype == ListType.Vertical) {
                if (UICamera.currentTouch.delta.y < 0 && m_currentRow == 0) {
                    // Example: with clip centre y 0, starting parent y 0, clip height 600 and item
                    // size 100, the bound is 0 + 0 + 300 - 50 = 250. m_size / 2 is integer
                    // division, so an odd size rounds down. When dragging downward on the first
                    // row, panel movement is blocked while the row sits below this bound.
                    float upperBound = m_clipRange.y + m_parent.y + m_clipRange.w / 2 - m_size / 2;
                    float currentPos = transform.parent.localPosition.y + transform.localPosition.y;
                    if (currentPos < upperBound) {
                        m_draggablePanel.m_ShouldMove = false;
                    }
                    else {
                        m_draggablePanel.m_ShouldMove = true;
                    }
                }
                else if (UICamera.currentTouch.delta.y > 0 && m_currentRow == m_totalCreatedRowCol - 1) {
                    float bottomBound = m_clipRange.y + m_parent.y - m_clipRange.w / 2 + m_size / 2;
                    float currentPos = transform.parent.localPosition.y + transform.localPosition.y;
                    if (currentPos > bottomBound) {
                        m_draggablePanel.m_ShouldMove = false;
                    }
                    else {
                        m_draggablePanel.m_ShouldMove = true;
                    }
                }
            }
        }
    }

    private void OnClick() {
        if(UnitData != null) {
            if (GameUtility.GetGamePlayer().GetPlayerUnitKnowledge(UnitData.ID) == UnitKnowledgeType.Possess) {
                // The coroutine is started by its name as a string, so renaming LoadUnitPrefab
                // breaks this call without a compile error.
                StartCoroutine("LoadUnitPrefab");
            }
        }
    }

    private IEnumerator LoadUnitPrefab() {
        EvbeDor.Service.Get<PopupService>().ShowPolling(string.Empty);
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();
        if (!unit_loader.isUnitLoaded(UnitData.ID, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB)) {
            // Waits until the load flow finishes before the polling popup is hidden, so the detail
            // view opens only afterwards.
            yield return this.StartTask(unit_loader.loadSingleUnitFlow(UnitData.ID, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB, false, false)).UntilDone;
        }

        EvbeDor.Service.Get<PopupService>().HidePolling();
        
        // The four codex objects stay hidden while the detail display is up. The callback below
        // turns them back on and unloads the other prefabs.
        m_scrollPanel.SetActive(false);
        m_titleLabel.SetActive(false);
        m_backButton.SetActive(false);
        m_background.SetActive(false);

        GameUtility.LaunchUnitDetailDisplay(UnitData.ID, 1, (action) => {
            m_scrollPanel.SetActive(true);
            m_titleLabel.SetActive(true);
            m_backButton.SetActive(true);
            m_background.SetActive(true);
            GameUtility.UnloadOtherPrefabs();
        }, true, true);
        yield return null;
    }
}
