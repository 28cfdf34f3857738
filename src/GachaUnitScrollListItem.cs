/*
 * Drives one item of a gacha unit scroll list. SetData receives a unit ID and either hides the
 * item's texture and collider, for ID zero, or loads the unit's full image from Resources.
 * OnEnable finds the collider and the parent list handler, InitItem records the item's index
 * before the base setup runs, and LateUpdate tracks the item's combined position every frame.
 */
using UnityEngine;
using UnityExtensions;

public class GachaUnitScrollListItem : DynamicListItem<uint> {
    [SerializeField]
    private int m_currID;
    [SerializeField]
    private int m_distbtwobj = 40;
    [SerializeField]
    private int m_selectedID;
    [SerializeField]
    private bool m_isHighLighted;
    [SerializeField]
    private TweenPosition m_tweenPos;
    [SerializeField]
    private Vector3 m_worldPos;
    [SerializeField]
    private GameObject m_selectorObj;
    [SerializeField]
    private UILabel m_label;
    [SerializeField]
    private UITexture m_texture;
    [SerializeField]
    private BoxCollider m_box;

    private DynamicListHandler<uint> m_handler;

    private uint m_unitID;

    protected override void OnEnable() {
        base.OnEnable();
        m_box = GetComponent<BoxCollider>();
        // The handler is looked up on the direct parent only. If it is missing, only a warning is
        // logged.
        m_handler = transform.parent.GetComponent<DynamicListHandler<uint>>();
        if (m_handler == null) {
            D.Warn("No Handler");
        }
    }

    private void LoadTexture() {
        // The ID is zero-padded to four digits, so unit 12 loads "Textures/UnitFull/0012".
        string fullname = string.Format("{0:D4}", m_unitID);
        string path = "Textures/UnitFull/" + fullname;
        Texture texture = Resources.Load<Texture>(path);
        if (texture == null) {
            D.Warn("you have try to load unvalid unit object!!! system force it to load unit object 1");
            // When the unit image is missing, the fallback is thumbnail "0001" from the
            // UnitThumbNails folder rather than the UnitFull folder.
            fullname = "0001";
            path = "Textures/UnitThumbNails/" + fullname;
            texture = Resources.Load<Texture>(path);
        }
        m_texture.SetTexture(texture);
    }

    public override void SetData(params object[] data) {
        // The item is activated even when data is null. With null data the previous ID and texture
        // state are kept.
        gameObject.SetActive(true);

        if(data == null) {
            return;
        }

        // The unboxing cast needs a boxed uint, so another boxed number type throws here.
        m_unitID = (uint)data[0];

        // Since the ID is unsigned, this is true only for zero. That state hides the picture and
        // disables clicks on the empty slot.
        if(m_unitID <= 0) {
            m_texture.enabled = false;
            m_box.enabled = false;
        }
        else {
            m_box.enabled = true;
            m_texture.enabled = true;
            LoadTexture();
        }
    }

    public override void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem, int maxCol, int itemSize, ListType listType, bool loop) {
        m_currID = index;
        base.InitItem(startPos, index, totalCreatedItem, totalRealItem, maxCol, itemSize, listType, loop);
    }

    public override void UpdateItem(int index) {
        base.UpdateItem(index);
    }

    public override void LateUpdate() {
        // The position combines the parent's and the item's local offsets, which gives the item's
        // place inside the scrolled list.
        m_worldPos = transform.parent.localPosition + transform.localPosition;

        IsSelected();
    }

    private bool IsSelected() {
        return false;
    }
}
