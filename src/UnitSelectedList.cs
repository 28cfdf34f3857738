/*
 * Shows the units of a static, shared selection list as thumbnails in a fixed grid of pooled
 * objects. The pool is built once, on first enable, from m_width by m_height copies of the m_unit
 * template, and every enable redraws the grid from selectedList. The static add, remove and clear
 * methods keep rareUnit set once a unit above rarity tier 2 has been added, until the list becomes
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityExtensions;

public class UnitSelectedList : MonoBehaviour {
	public GameObject m_unit;
	public Transform m_startpos;
	public Transform m_parent;

	public int m_width = 5;
	public int m_height = 5;

	public float m_gap;
	public float m_hgap;

	public static List<Unit> selectedList = new List<Unit>();

	protected List<GameObject> m_pool = new List<GameObject>();

	public static bool rareUnit = false;

	protected virtual void OnEnable() {
		if (m_unit != null) {
			m_unit.SetActive(false);
		}

		if (m_pool.Count == 0) {
			Init();
		}
		DisplaySelectedList();
	}

	public virtual void Init() {
		for (int y = 0; y < m_height; ++y) {
			for (int x = 0; x < m_width; ++x) {
				GameObject unit = CreateUnitVisual();
				// Columns step right by m_gap and rows step down by m_hgap from m_startpos; x 2, y
				// 1 with gaps 100 and 120 lands at +200, -120.
				unit.transform.localPosition = m_startpos.localPosition + new Vector3(x * m_gap, -(y * m_hgap), 0);
				m_pool.Add(unit);
			}
		}
	}

	protected GameObject CreateUnitVisual() {
		GameObject unit = (GameObject)Instantiate(m_unit);
		unit.transform.parent = m_parent;
		unit.transform.localScale = Vector3.one;
		unit.SetActive(false);
		return unit;
	}

	public static void AddUnitToList (Unit data) {

		if (data.getMetaUnit().RarityTier > 2) {
			rareUnit = true;
		}

		selectedList.Add(data);
	}

	public static void RemoveUnitFromList (Unit data) {
		if (selectedList.Count < 1) {
			return;
		}

		selectedList.Remove(data);

		if (selectedList.Count == 0) {
			rareUnit = false;
		}
	}

	public static void ClearList () {
		rareUnit = false;
		selectedList.Clear();
	}

	public virtual void DisplaySelectedList () {
		if (m_pool.Count <= 0) {
			return;
		}

		for (int i = 0; i < selectedList.Count; ++i) {
			m_pool[i].SetActive(true);
			UITexture tex = m_pool[i].GetComponentInChildren<UITexture>();
			if(tex != null) {
				tex.SetTexture(GameUtility.GetIconThumbnailTextureForUnit(selectedList[i]), false);
			}
		}

		// Pool slots beyond the list's count are hidden, so a shorter list clears stale
		// thumbnails.
		for (int i = selectedList.Count; i < m_pool.Count; ++i) {
			m_pool[i].SetActive(false);
		}
	}
}
