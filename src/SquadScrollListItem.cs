// One item of the unit list that fills a squad slot (SquadDynamicListHandler): the leading empty entry
// clears the slot, the others show a unit (thumbnail, element frame, level or the sorted stat, lock and
// in-squad marks). A disabled item is greyed and takes no taps. Its SquadDragContent gets the unit.
using UnityEngine;
using UnityExtensions;

public class SquadScrollListItem : DynamicListItem<Unit>
{
	[SerializeField] private UITexture m_texture;
	[SerializeField] private UITexture m_frame;
	[SerializeField] private UILabel m_sortlabel;
	[SerializeField] private UILabel m_insquad;
	[SerializeField] private UISprite m_lockdisp;
	[SerializeField] private BoxCollider m_box;
	[SerializeField] private int m_distbtwobj = 40;

	/// <summary>
	/// Raised every frame while the item is within m_distbtwobj of the selector ("Target" beside the
	/// list), with (item object, distance).
	/// </summary>
	public static GalnovoAction OnUnitScrollMenuSelected;

	private DynamicListHandler<Unit> m_handler;
	private SquadDragContent m_draginput;
	private Transform m_selector;
	private Unit m_Unit;
	private OrderType m_order;

	public Unit UnitData
	{
		get { return m_Unit; }
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (m_box == null)
		{
			m_box = GetComponent<BoxCollider>();
		}
		m_handler = transform.parent.GetComponent<DynamicListHandler<Unit>>();
	}

	/// <summary>
	/// data: [0] the unit, or null for the entry that clears the slot; [1] the OrderType as int;
	/// [2] whether the item is disabled.
	/// </summary>
	public override void SetData(params object[] data)
	{
		gameObject.SetActive(true);
		m_Unit = (Unit)data[0];
		m_order = (data.Length > 1) ? (OrderType)(int)data[1] : OrderType.NEW;
		Display(true, data.Length > 2 && (bool)data[2]);
	}

	public override void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem, int maxCol, int itemSize, ListType listType, bool loop)
	{
		base.InitItem(startPos, index, totalCreatedItem, totalRealItem, maxCol, itemSize, listType, loop);
		m_draginput = GetComponent<SquadDragContent>();
		if (m_draginput != null)
		{
			m_draginput.InitDragContent(m_currentRow, m_currentCol, m_totalRealRowCol, m_totalCreatedRowCol, itemSize, listType, loop);
			m_draginput.UnitData = m_Unit;
		}
		Transform list = transform.parent.parent;
		m_selector = (list != null) ? list.Find("Target") : null;
	}

	/// <summary>
	/// Past the end of the list the item is hidden.
	/// </summary>
	public override void UpdateItem(int index)
	{
		bool inList = m_handler != null && index < m_handler.ObjectList.Count;
		m_Unit = inList ? m_handler.ObjectList[index] : null;
		if (m_draginput != null)
		{
			m_draginput.UpdateIndex(m_currentRow, m_currentCol);
			m_draginput.UnitData = m_Unit;
		}
		Display(inList, false);
	}

	public override void LateUpdate()
	{
		if (m_selector == null)
		{
			return;
		}
		float distance = Mathf.Abs(transform.parent.localPosition.y + transform.localPosition.y - m_selector.localPosition.y);
		if (distance < m_distbtwobj)
		{
			OnUnitScrollMenuSelected.InvokeEvent(gameObject, distance);
		}
	}

	private void Display(bool shown, bool disabled)
	{
		bool hasUnit = m_Unit != null;
		if (m_texture != null)
		{
			m_texture.enabled = shown;
			m_texture.color = disabled ? Color.grey : Color.white;
			if (shown)
			{
				m_texture.SetTexture(hasUnit ? GameUtility.GetIconThumbnailTextureForUnit(m_Unit) : Resources.Load<Texture>("Textures/UnitThumbNails/avatar_empty"));
			}
		}
		if (m_frame != null)
		{
			m_frame.enabled = hasUnit;
			m_frame.color = disabled ? Color.grey : Color.white;
			if (hasUnit)
			{
				m_frame.SetTexture(m_Unit.GetSmallFrameTexture());
			}
		}
		if (m_box != null)
		{
			m_box.enabled = shown && !disabled;
		}
		if (m_sortlabel != null)
		{
			m_sortlabel.enabled = hasUnit;
			if (hasUnit)
			{
				m_sortlabel.text = SortText();
			}
		}
		if (m_insquad != null)
		{
			m_insquad.enabled = hasUnit && m_Unit.isInSquad;
		}
		if (m_lockdisp != null)
		{
			m_lockdisp.enabled = hasUnit && m_Unit.is_locked;
		}
	}

	/// <summary>
	/// The stat the list is sorted by, or the level for the orders that have no stat.
	/// </summary>
	private string SortText()
	{
		switch (m_order)
		{
			case OrderType.HP:
				return m_Unit.GetTotalHP().ToString();
			case OrderType.RARITY:
				return m_Unit.getMetaUnit().RarityTier.ToString();
			case OrderType.COST:
				return m_Unit.getMetaUnit().Cost.ToString();
			case OrderType.ATK:
				return m_Unit.GetTotalAttack().ToString();
			case OrderType.RECOVERY:
				return m_Unit.GetTotalRecovery().ToString();
		}
		if (m_Unit.GetCurrentLevel() == m_Unit.getMetaUnit().MaxLevel)
		{
			return Text.Get("THUMB_MAXLEVEL");
		}
		return "Lv." + m_Unit.GetCurrentLevel();
	}
}
