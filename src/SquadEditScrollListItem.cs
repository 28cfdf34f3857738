/*
 * One recyclable cell in the squad-edit unit list. SetData and UpdateItem load a unit and show its
 * portrait, element frame, in-squad and lock markers, and a sort label. The cell then reads the
 * control's selection dictionary and raises RefreshToSelected or RefreshToUnselected, so the
 * control reapplies the highlight and slot number to whichever cell now shows a selected unit. For
 * stat sorts, the Flash coroutine alternates the label between the stat and the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class SquadEditScrollListItem : DynamicListItem<Unit> {
	#region Variable

	public static GalnovoAction				OnUnitScrollMenuSelected;
	public static GalnovoAction				OnUnitScrollMenuUnSelected;
	public static GalnovoAction				OnUnitScrollOver;

	public static GalnovoAction				RefreshToSelected;
	public static GalnovoAction				RefreshToUnselected;
	#endregion
	[SerializeField]
	private Vector3							m_worldPos;
	/// <summary>
	/// Parent handler whose ObjectList UpdateItem indexes.
	/// </summary>
	private DynamicListHandler<Unit>		m_handler;

	[SerializeField]
	private GameObject						m_selectorObj;

	[SerializeField]
	private int								m_distbtwobj = 40;
	[SerializeField]
	private UILabel							m_label;
	[SerializeField]
	private UILabel							m_sortlabel;
	[SerializeField]
	private UILabel							m_insquad;
	[SerializeField]
	private UITexture						m_texture;
	[SerializeField]
	private UITexture						m_frame;
	private SquadEditDragContent			m_draginput;
	[SerializeField]
	private BoxCollider						m_box;

	private Unit							m_Unit;

	[SerializeField]
	private UISprite						m_lockdisp;

	/// <summary>
	/// m_fadeout, m_fadein and m_holdTime set the Flash timing.
	/// </summary>
	[SerializeField]
	private float							m_fadeout = 0.5f;
	[SerializeField]
	private float							m_fadein = 0.25f;
	[SerializeField]
	private float							m_holdTime = 0.25f;
	/// <summary>
	/// Which half of the Flash cycle runs next.
	/// </summary>
	private bool							m_displayflag = false;
	/// <summary>
	/// Stays null until SetData runs; until then UpdateItem skips the sort label.
	/// </summary>
	private OrderType?						m_orderType = null;

	#region Property
	public Unit UnitData {
		get {
			return m_Unit;
		}
	}

	#endregion


	protected override void OnEnable() {
		base.OnEnable ();
		m_box = GetComponent<BoxCollider> ();
		m_handler = transform.parent.GetComponent<DynamicListHandler<Unit>>();
		if (m_handler == null) {
			D.Warn ("No Handler", false);
		}

	}

	/// <summary>
	/// eNoElement uses the blue frame, the same mapping as SetSmallFrame in the control.
	/// </summary>
	private void LoadTexture()
	{
		Texture tex = null;
		
		switch(m_Unit.getMetaUnit().UnitElement) {
		case MUnit.enumUnitElement.eBLUE:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_blue") as Texture;
			break;
		case MUnit.enumUnitElement.eGREEN:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_green") as Texture;
			break;
		case MUnit.enumUnitElement.ePURPLE:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_purple") as Texture;
			break;
		case MUnit.enumUnitElement.eRED:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_red") as Texture;
			break;
		case MUnit.enumUnitElement.eYELLOW:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_yellow") as Texture;
			break;
		case MUnit.enumUnitElement.eNoElement:
			tex = Resources.Load("Textures/UnitUIFrame/avatar_frame_blue") as Texture;
			break;
		}
		
		m_frame.SetTexture(tex);
		m_texture.SetTexture(GameUtility.GetIconThumbnailTextureForUnit(m_Unit));
	}

	/// <summary>
	/// LEVEL and NEW show a fixed "Lv." label. Other orders restart Flash with the stat and start
	/// hidden so that Flash's fade-in reveals the text. Stopping by name works because Flash is
	/// started by name.
	/// </summary>
	private void DisplaySort(OrderType type)
	{
		string val = string.Empty;
		switch (type) {

		case OrderType.HP:
			val = UnitData.GetTotalHP().ToString();
			break;
		case OrderType.RARITY:
			val = UnitData.getMetaUnit().RarityTier.ToString();
			break;
		case OrderType.COST:
			val = UnitData.getMetaUnit().Cost.ToString();
			break;
		case OrderType.ATK:
			val = UnitData.GetTotalAttack().ToString();
			break;
		case OrderType.RECOVERY:
			val = UnitData.GetTotalRecovery().ToString();
			break;
		}


		if (type == OrderType.LEVEL || type == OrderType.NEW) {
			m_sortlabel.alpha = 1.0f;
			StopCoroutine ("Flash");
			m_sortlabel.color = Color.white;
			m_sortlabel.text = "Lv." + UnitData.GetCurrentLevel ();
		} else {
			StopCoroutine ("Flash");
			StartCoroutine ("Flash", val);
			m_sortlabel.alpha = 0.0f;
		}
	}

	/// <summary>
	/// Does nothing without a control-layer subscriber or a unit. Membership is decided by unit ID
	/// among the dictionary's values.
	/// </summary>
	private void UpdateSelectionIndex() {
		if(DynamicListItem<Unit>.GetDataFromControlLayer != null && m_Unit != null) {
			object[] result = DynamicListItem<Unit>.GetDataFromControlLayer();
			var dict = ( result[0] as Dictionary<uint,uint> );		
			if(dict.ContainsValue(m_Unit.ID))
			{
				RefreshToSelected.InvokeEvent(this,UnitData);
			}
			else
			{
				RefreshToUnselected.InvokeEvent(this,UnitData);
			}
		}
	}
	
	/// <summary>
	/// Turning the collider off keeps empty cells from taking taps.
	/// </summary>
	private void SetDisplayObjects(bool texture,bool collider, bool sortlabel, bool frame, bool lockdisp = false, bool insquad = false) {
		if(m_texture != null) {
			m_texture.enabled = texture;
		}
		
		if(m_box != null) {
			m_box.enabled = collider;
		}
		
		if(m_sortlabel != null) {
			m_sortlabel.enabled = sortlabel;
		}
		
		if(m_frame != null) {
			m_frame.enabled = frame;
		}
		
		if(m_insquad != null)
		{
			m_insquad.enabled = insquad;
		}
		
		if(m_lockdisp != null) {
			m_lockdisp.enabled = lockdisp;
		}
	}

	/// <summary>
	/// With the default values, each pass fades in over 0.25s, holds until 0.5s, starts a 0.5s
	/// fade-out, then waits 1.0s more. Each text therefore takes 1.5s, and a full stat-and-level
	/// cycle takes 3s.
	/// </summary>
	private IEnumerator Flash(string text) {
		while (true) {
			if (!m_displayflag) {
				m_sortlabel.color = Color.green;
				m_sortlabel.text = text;
				StartCoroutine (GameGUIUtility.FadeIn (m_fadein, m_sortlabel));
				yield return new WaitForSeconds (m_holdTime + m_fadein);
				StartCoroutine (GameGUIUtility.FadeOut (m_fadeout, m_sortlabel));
				m_displayflag = true;
			} else {
				m_sortlabel.color = Color.white;
				m_sortlabel.text = "Lv." + UnitData.GetCurrentLevel ();
				StartCoroutine (GameGUIUtility.FadeIn (m_fadein, m_sortlabel));
				yield return new WaitForSeconds (m_holdTime + m_fadein);
				StartCoroutine (GameGUIUtility.FadeOut (m_fadeout, m_sortlabel));
				m_displayflag = false;
			}
			yield return new WaitForSeconds (m_holdTime + m_fadein + m_fadeout);
		}
	}
	/// <summary>
	/// data[0] is the unit and data[1] the OrderType. A null unit blanks every part of the cell,
	/// including the collider.
	/// </summary>
	public override void SetData(params object[] data) {
		gameObject.SetActive (true);
		if(data != null) {
			m_Unit = (Unit)data[0];

			if(m_Unit == null) {
				SetDisplayObjects(false,false,false, false, false, false);
				return;
			}

			m_texture.color = Color.white;
			SetDisplayObjects (true, true, true, true, false, false);

			if(m_insquad != null)
			{
				m_insquad.enabled = m_Unit.isInSquad ? true : false;
			}

			if(m_lockdisp != null) {
				m_lockdisp.enabled = m_Unit.is_locked ? true : false;
			}

			LoadTexture ();
			m_orderType = (OrderType)data[1];
			DisplaySort(m_orderType.Value);
			UpdateSelectionIndex();
		}
	}

	public override void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem,int maxCol, int itemSize, ListType listType, bool loop) {
		base.InitItem(startPos, index, totalCreatedItem, totalRealItem, maxCol, itemSize, listType, loop);
		m_draginput = GetComponent<SquadEditDragContent>();
		if(m_draginput != null) {
			m_draginput.InitDragContent (m_currentRow,m_currentCol, m_totalRealRowCol, m_totalCreatedRowCol, itemSize, listType, loop);
		}

		// The grandparent must have a child named "Target".
		m_selectorObj = transform.parent.parent.FindChild ("Target").gameObject;
		
	}
	
	public override void UpdateItem(int index) {
		// An index past the end of ObjectList gives a null unit, so extra cells stay blank.
		m_Unit = index >= m_handler.ObjectList.Count ? null : m_handler.ObjectList[index];

		// The drag content gets the new unit before UpdateSelectionIndex, so that a later tap on
		// this cell acts on the unit shown.
		if(m_draginput != null) {
			m_draginput.UpdateIndex (m_currentRow, m_currentCol);
			m_draginput.UnitData = m_Unit;
		}

		UpdateSelectionIndex ();

		if (m_Unit == null) {
			SetDisplayObjects(false, false, false, false, false, false);
		}
		else {			
			SetDisplayObjects(true, true, true, true, false, false);
			if(m_insquad != null)
			{
				m_insquad.enabled = m_Unit.isInSquad ? true : false;
			}

			if(m_lockdisp != null) {
				m_lockdisp.enabled = m_Unit.is_locked ? true : false;
			}

			LoadTexture ();
			if (m_orderType.HasValue) {
				DisplaySort (m_orderType.Value);
			}
		}
	}
}
