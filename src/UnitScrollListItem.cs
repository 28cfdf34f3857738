/*
 * Draws one thumbnail cell of a recycled, scrolling unit list. SetData, UpdateItem and
 * RefreshItemData bind the cell to a Unit, taken from the passed data or from the parent handler's
 * ObjectList by index, then toggle which widgets show, grey out disabled entries and load the
 * icon. For LEVEL and NATIONALITY orders the sort label shows the level; other orders run the
 * Flash coroutine, which alternates the sort value with the level. Selection is reported through
 * static events: IsSelected compares the cell's height with the "Target" object every LateUpdate,
 * and UpdateSelectionIndex checks the unit's ID against the control layer's dictionary. InitItem
 * must run before LateUpdate, because InitItem locates Target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using UnityExtensions;

public class UnitScrollListItem : DynamicListItem<Unit> {
	/// <summary>
	/// Item position in the Target's parent space, recomputed by IsSelected every frame.
	/// </summary>
	[SerializeField] Vector3 m_worldPos;
	[SerializeField] GameObject m_selectorObj;
	[SerializeField] UILabel m_label;
	[SerializeField] UITexture m_marker;
	[SerializeField] UILabel m_sortlabel;
	[SerializeField] UILabel m_insquad;
	[SerializeField] UITexture m_texture;
	[SerializeField] UITexture m_frame;
	[SerializeField] BoxCollider m_box;
	[SerializeField] UISprite m_lockdisp;
	[SerializeField] GameObject m_new;
	/// <summary>
	/// Vertical distance under which the item counts as over the Target; with 40, an item 30 units
	/// away fires the selected event and one 45 away does not.
	/// </summary>
	[SerializeField] int m_distbtwobj = 40;
	/// <summary>
	/// Fade and hold durations in seconds that set the timing of each Flash phase.
	/// </summary>
	[SerializeField] float m_fadeout = 0.5f;
	[SerializeField] float m_fadein = 0.25f;
	[SerializeField] float m_holdTime = 0.25f;
	/// <summary>
	/// When set, the last entry of the handler's list draws the add button instead of a unit.
	/// </summary>
	[SerializeField] bool m_displayAdd = true;
	DynamicListHandler<Unit> m_handler;
	/// <summary>
	/// Per-index disabled flags from data[3] of SetData, indexed by list position in UpdateItem and
	/// RefreshItemData.
	/// </summary>
	List<bool> m_disableList;

	UnitDragContent m_draginput;
	Unit m_Unit;
	/// <summary>
	/// Chooses the next Flash phase: false shows the sort value, true shows the level.
	/// </summary>
	bool m_displayflag;
	/// <summary>
	/// Last order passed to DisplaySort; it stays null until a sort is applied, so UpdateItem
	/// redraws the sort label only after one has been set.
	/// </summary>
	OrderType? m_sortType;

	public static GalnovoAction OnUnitScrollMenuSelected;
	public static GalnovoAction OnUnitScrollMenuUnSelected;
	public static GalnovoAction OnUnitScrollOver;
	public static GalnovoAction RefreshToSelected;
	public static GalnovoAction RefreshToUnselected;

	public Unit UnitData { get { return m_Unit; } }

	protected override void OnEnable() {
		base.OnEnable();
		m_box = GetComponent<BoxCollider>();
		// The handler is looked up on the direct parent; UpdateItem and RefreshItemData do nothing
		// while it is missing.
		m_handler = transform.parent.GetComponent<DynamicListHandler<Unit>>();
		if (m_handler == null)
		{
			D.Error("No Handler");
		}
	}

	void LoadTexture() {
		// When the unit has no thumbnail, the previous texture stays in place.
		Texture tex = m_Unit.GetIconThumbnailTexture();

		if (tex) {
			m_texture.SetTexture(tex);
		}
	}

	void DisplaySort(OrderType type) {
		if (UnitData == null)
		{
			return;
		}

		// Remembered so UpdateItem can reapply the same order when the cell is recycled.
		m_sortType = type;
		string display = string.Empty;

		// Orders without a case here leave display empty.
		switch (type) {
			case OrderType.HP:
				display = UnitData.GetTotalHP().ToString();
				break;
			case OrderType.RARITY:
				display = UnitData.getMetaUnit().RarityTier.ToString();
				break;
			case OrderType.COST:
				display = UnitData.getMetaUnit().Cost.ToString();
				break;
			case OrderType.ATK:
				display = UnitData.GetTotalAttack().ToString();
				break;
			case OrderType.RECOVERY:
				display = UnitData.GetTotalRecovery().ToString();
				break;
		}

		// flash all non Lv sorts
		if (type != OrderType.LEVEL && type != OrderType.NATIONALITY) {
			// Stopping by name before restarting keeps one Flash loop per item; the label starts
			// transparent because Flash fades it in.
			StopCoroutine("Flash");
			StartCoroutine("Flash", display);
			m_sortlabel.alpha = 0;
		} else {
			m_sortlabel.alpha = 1;
			StopCoroutine("Flash");
			m_sortlabel.color = Color.white;
			// Units at their meta maximum level show the localized max-level text instead of a
			// number.
			if (UnitData.GetCurrentLevel() == UnitData.getMetaUnit().MaxLevel) {
				m_sortlabel.text = Text.Get("THUMB_MAXLEVEL");
			} else {
				m_sortlabel.text = "Lv." + UnitData.GetCurrentLevel();
			}
		}
	}

	/// <summary>
	/// Takes the first element of the control layer data as a dictionary and fires
	/// RefreshToSelected when the unit's ID is among its values, otherwise RefreshToUnselected;
	/// nothing fires for an empty cell or when no data source is set.
	/// </summary>
	void UpdateSelectionIndex() {
		if (GetDataFromControlLayer != null && m_Unit != null) {
			object[] ListObj = GetDataFromControlLayer();
			Dictionary<uint, uint> Indexlist = ListObj[0] as Dictionary<uint, uint>;
			if (Indexlist.ContainsValue(m_Unit.ID)) {
				RefreshToSelected.InvokeEvent(new object[] { this, UnitData });
			}
			else {
				RefreshToUnselected.InvokeEvent(new object[] { this, UnitData });
			}
		}
	}

	/// <summary>
	/// Skips unassigned widgets; label and marker toggle their whole GameObject while the rest
	/// toggle only the component. Whenever a unit is bound, the sort label text is also reset to
	/// its level.
	/// </summary>
	void SetDisplayObjects(
		bool texture, bool collider, bool sortlabel, bool frame, bool lockdisp = false, bool insquad = false, bool label = false, bool marker = false) {
		if (m_texture != null) {
			m_texture.enabled = texture;
		}
		if (m_box != null) {
			m_box.enabled = collider;
		}
		if (m_sortlabel != null) {
			m_sortlabel.enabled = sortlabel;
			if (m_Unit != null) {
				if (m_Unit.GetCurrentLevel() == m_Unit.getMetaUnit().MaxLevel) {
					m_sortlabel.text = Text.Get("THUMB_MAXLEVEL");
				} else {
					m_sortlabel.text = "Lv." + m_Unit.GetCurrentLevel();
				}
			}
		}
		if (m_frame != null) {
			m_frame.enabled = frame;
		}
		if (m_insquad != null) {
			m_insquad.enabled = insquad;
		}
		if (m_lockdisp != null) {
			m_lockdisp.enabled = lockdisp;
		}
		if (m_label != null) {
			m_label.gameObject.SetActive(label);
		}
		if (m_marker != null) {
			m_marker.gameObject.SetActive(marker);
		}
	}

	/// <summary>
	/// Greys texture, frame, squad and lock widgets and disables the collider; passing false
	/// restores white and re-enables the collider.
	/// </summary>
	void SetDisableObject(bool disable=true) {
		if (disable) {
			if (m_texture != null) {
				m_texture.color = Color.grey;
			}
			if (m_frame != null) {
				m_frame.color = Color.grey;
			}
			if (m_box != null) {
				m_box.enabled = false;
			}
			if (m_insquad != null) {
				m_insquad.color = Color.grey;
			}
			if (m_lockdisp != null) {
				m_lockdisp.color = Color.grey;
			}
		}
		else {
			if (m_texture != null) {
				m_texture.color = Color.white;
			}
			if (m_frame != null) {
				m_frame.color = Color.white;
			}
			if (m_box != null) {
				m_box.enabled = true;
			}
			if (m_insquad != null) {
				m_insquad.color = Color.white;
			}
			if (m_lockdisp != null) {
				m_lockdisp.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Endless loop with two phases: the sort value in green, then the level in white. Each phase
	/// fades in, waits m_holdTime + m_fadein, starts the fade-out, then waits m_holdTime + m_fadein
	/// + m_fadeout; with the defaults that is 0.5 plus 1.0, so 1.5 seconds per phase.
	/// </summary>
	IEnumerator Flash(string text) {
		while (true) {
			if (!m_displayflag) {
				m_sortlabel.color = Color.green;
				m_sortlabel.text = text;
				StartCoroutine(GameGUIUtility.FadeIn(m_fadein, m_sortlabel));
				yield return new WaitForSeconds(m_holdTime + m_fadein);
				StartCoroutine(GameGUIUtility.FadeOut(m_fadeout, m_sortlabel));
				m_displayflag = true;
			}
			else {
				// Ends the loop once the cell has been cleared.
				if (m_sortlabel == null || UnitData == null) {
					yield break;
				}
				m_sortlabel.color = Color.white;
				if (UnitData.GetCurrentLevel() == UnitData.getMetaUnit().MaxLevel) {
					m_sortlabel.text = Text.Get("THUMB_MAXLEVEL");
				} else {
					m_sortlabel.text = "Lv." + UnitData.GetCurrentLevel();
				}
				StartCoroutine(GameGUIUtility.FadeIn(m_fadein, m_sortlabel));
				yield return new WaitForSeconds(m_holdTime + m_fadein);
				StartCoroutine(GameGUIUtility.FadeOut(m_fadeout, m_sortlabel));
				m_displayflag = false;
			}
			yield return new WaitForSeconds(m_holdTime + m_fadein + m_fadeout);
		}
	}

	/// <summary>
	/// data[0] is the Unit, or null for the add button; data[1] is the sort order as an int,
	/// data[2] says whether to grey the item and data[3] is the per-index disabled list.
	/// </summary>
	public override void SetData(params object[] data) {
		gameObject.SetActive(true);

		if (data != null) {

			m_Unit = (Unit)data[0];

			if (m_Unit == null) {
				SetDisplayObjects(true, true, false, false, false, false, false, false);
				Texture tex = Resources.Load<Texture>("Textures/UnitThumbNails/btn_add");

				if (tex == null) {
					D.Warn("Add Button Not found");
				}
				else {
					m_texture.SetTexture(tex);
				}

				// The add button can be greyed out as well.
				if ((bool)data[2]) {
					SetDisableObject();
				}

				return;
			}

			// A recycled cell may still carry the grey texture tint from SetDisableObject.
			m_texture.color = Color.white;
			SetDisplayObjects(true, true, true, true, true, true, false, false);

			LoadTexture();
			DisplaySort((OrderType)((int)data[1]));

			if (m_insquad != null) {
				if (m_Unit.isInSquad) {
					m_insquad.enabled = true;
				}
				else {
					m_insquad.enabled = false;
				}
			}
			if (m_lockdisp != null) {
				if (m_Unit.is_locked) {
					m_lockdisp.enabled = true;
				}
				else {
					m_lockdisp.enabled = false;
				}
			}

			UpdateSelectionIndex();

			if ((bool)data[2]) {
				SetDisableObject();
			}

			m_disableList = (List<bool>)data[3];

			if(m_new) {
				m_new.SetActive(m_Unit.isNew);
			}
		}
	}

	/// <summary>
	/// Hands the row and column layout computed by the base class to an optional UnitDragContent,
	/// then finds the Target object under the grandparent that IsSelected measures against.
	/// </summary>
	public override void InitItem(Vector3 startPos, int index, int totalCreatedItem, int totalRealItem, int maxCol, int itemSize, ListType listType, bool loop) {
		base.InitItem(startPos, index, totalCreatedItem, totalRealItem, maxCol, itemSize, listType, loop);
		m_draginput = GetComponent<UnitDragContent>();
		if (m_draginput != null) {
			m_draginput.InitDragContent(m_currentRow, m_currentCol, m_totalRealRowCol, m_totalCreatedRowCol, itemSize, listType, loop);
		}
		m_selectorObj = transform.parent.parent.FindChild("Target").gameObject;
	}

	/// <summary>
	/// Rebinds a recycled cell to list position index. The last position shows the add button when
	/// m_displayAdd is set, positions past the list end hide everything, and other units are drawn
	/// normal or greyed according to m_disableList.
	/// </summary>
	public override void UpdateItem (int index) {
		if (m_handler == null) {
			return;
		}

		// Stops the old Flash loop so it does not keep writing the previous unit's values.
		StopCoroutine("Flash");
		m_Unit = (index >= m_handler.ObjectList.Count) ? null : m_handler.ObjectList[index];

		if (m_draginput != null) {
			m_draginput.UpdateIndex(m_currentRow, m_currentCol);
			m_draginput.UnitData = m_Unit;
		}

		// This check comes before the null check, so the last slot shows the add button even when
		// it holds a unit.
		if (index == m_handler.ObjectList.Count -1 && m_displayAdd) {
			SetDisplayObjects(true, true, false, false, false, false, false, false);
			Texture tex = Resources.Load<Texture>("Textures/UnitThumbNails/btn_add");
			if (tex == null) {
				D.Warn("Add Button Not found");
			}
			if (m_texture != null) {
				m_texture.SetTexture(tex);
			}
		}
		else {
			if (m_Unit == null) {
				SetDisplayObjects(false, false, false, false, false, false, false, false);
				// Returning here skips UpdateSelectionIndex for an empty slot.
				return;
			}
			else if (m_disableList[index]) {
				// SetDisplayObjects runs afterwards and sets the collider again, so its collider
				// argument decides the final state.
				SetDisableObject();
				SetDisplayObjects(true, false, true, true, m_Unit.is_locked, m_Unit.isInSquad, false, false);
				LoadTexture();
			}
			else {
				SetDisableObject(false);
				SetDisplayObjects(true, true, true, true, m_Unit.is_locked, m_Unit.isInSquad, false, false);
				LoadTexture();
			}
			if (m_sortType.HasValue) {
				DisplaySort(m_sortType.Value);
			}
		}

		UpdateSelectionIndex();
	}

	public override void LateUpdate () {
		IsSelected();
	}

	/// <summary>
	/// Compares the item's height in the Target's parent space with the Target's height. While the
	/// gap is under m_distbtwobj, it fires OnUnitScrollMenuSelected every frame with the item and
	/// its local vertical distance; for example, local y 120 against a Target at 100 gives 20,
	/// which is under 40, so the event fires with 20.
	/// </summary>
	bool IsSelected() {
		m_worldPos = m_selectorObj.transform.parent.InverseTransformPoint(transform.position);
		if (Mathf.Abs(m_worldPos.y - m_selectorObj.transform.localPosition.y) < m_distbtwobj) {
			OnUnitScrollMenuSelected.InvokeEvent(new object[] { this.gameObject, Mathf.Abs(-transform.localPosition.y + m_selectorObj.transform.localPosition.y) });
			return true;
		}
		return false;
	}

	public void DisableNew() {
		if (m_new) {
			m_new.SetActive(false);
		}
	}

	/// <summary>
	/// Does the same rebinding as UpdateItem but for the cell's current index. It applies the sort
	/// order given in lastchoice instead of the remembered one, and applies it even on the
	/// add-button slot.
	/// </summary>
	public void RefreshItemData(int lastchoice) {
		if (m_handler == null) {
			return;
		}

		m_Unit = (m_currentIndex >= m_handler.ObjectList.Count) ? null : m_handler.ObjectList[m_currentIndex];

		if (m_draginput != null) {
			m_draginput.UpdateIndex(m_currentRow, m_currentCol);
			m_draginput.UnitData = m_Unit;
		}
		
		if (m_currentIndex == m_handler.ObjectList.Count - 1 && m_displayAdd) {
			SetDisplayObjects(true, true, false, false, false, false, false, false);
			Texture tex = Resources.Load<Texture>("Textures/UnitThumbNails/btn_add");
			if (tex == null) {
				D.Warn("Add Button Not found");
			}
			if (m_texture != null) {
				m_texture.SetTexture(tex);
			}
		}
		else {
			if (m_Unit == null) {
				SetDisplayObjects(false, false, false, false, false, false, false, false);
				return;
			}
			if (m_disableList[m_currentIndex]) {
				SetDisableObject();
				SetDisplayObjects(true, false, true, true, m_Unit.is_locked, m_Unit.isInSquad, false, false);
				LoadTexture();
			}
			else {
				SetDisableObject(false);
				SetDisplayObjects(true, true, true, true, m_Unit.is_locked, m_Unit.isInSquad, false, false);
				LoadTexture();
			}
		}

		DisplaySort((OrderType)lastchoice);
		UpdateSelectionIndex();
	}
}
