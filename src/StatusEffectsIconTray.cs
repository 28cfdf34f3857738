// A row of status effect icons (under an enemy, or the team's above the board).
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Icons are laid out left to right, spacing apart, in the order they were added; removing one
/// destroys it and closes the gap.
/// </summary>
public class StatusEffectsIconTray : MonoBehaviour
{
	public float spacing = 40f;

	private List<GameObject> m_icons = new List<GameObject>();

	public void AddToTray(GameObject icon)
	{
		if (icon == null)
		{
			return;
		}
		Vector3 scale = icon.transform.localScale;
		icon.transform.parent = transform;
		icon.transform.localScale = scale;
		m_icons.Add(icon);
		Layout();
	}

	public void RemoveFromTray(GameObject icon)
	{
		m_icons.Remove(icon);
		if (icon != null)
		{
			Destroy(icon);
		}
		Layout();
	}

	private void Layout()
	{
		m_icons.RemoveAll(delegate(GameObject go) { return go == null; });
		for (int i = 0; i < m_icons.Count; ++i)
		{
			m_icons[i].transform.localPosition = new Vector3(i * spacing, 0f, 0f);
		}
	}
}
