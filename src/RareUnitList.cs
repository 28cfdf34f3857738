/*
 * Shows thumbnails only for selected units whose rarity tier is above 2. It fills pooled slots in
 * order, hides the rest, and draws once on Start.
 */
using UnityEngine;
using UnityExtensions;
using System.Collections.Generic;

public class RareUnitList : UnitSelectedList
{
	private List<Unit> rareunitList;
		
	private void Start()
	{
		DisplaySelectedList();
	}
	
	public override void DisplaySelectedList()
	{
		if (m_pool.Count<=0)return;
			
		var count = 0;
		
		for (int i=0;i<selectedList.Count;i++)
		{
			if (
				selectedList[i].getMetaUnit().RarityTier>2)
			{
				m_pool[count].SetActive(true);
					
				var tex = m_pool[count].GetComponentInChildren<UITexture>();
					
				if(tex != null) {
						tex.SetTexture(GameUtility.GetIconThumbnailTextureForUnit(selectedList[i]));
				}
					
				count++;
			}
		}
		
		// Every slot from count onward has no unit to show. For example, two rare units among five
		// selected leave pool entries 2 onward hidden.
		for (int j=count;j<m_pool.Count;j++)
		{
			m_pool[j].SetActive(false);
		}		
	}
}
