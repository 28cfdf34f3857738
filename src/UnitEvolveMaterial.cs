/*
 * Shows one evolution material: its texture and name, and how many the player holds, read from the
 * player's evolution item inventory by item ID. With a maxcount above zero, the count reads as
 * held / required and turns red when none are held. Otherwise only the held amount and the
 * localized name are shown.
 */
using UnityEngine;
using UnityExtensions;

public class UnitEvolveMaterial : MonoBehaviour 
{
	 //reference to the material data
	private MEvolutionMaterial matdata;
	
	[SerializeField]
	private UILabel m_itemcount;
	
	[SerializeField]
	private UILabel m_itemname;
	
	[SerializeField]
	private UITexture m_texture;
	
	public void SetMaterialData(MEvolutionMaterial data,int maxcount=0)
	{
		matdata = data;
		
		if (data!=null)
		{			
			m_texture.SetTexture(data.GetMaterialTexture());
			DisplayMaterialData(data.MaterialName,data.ID,maxcount);
		}
		else
		{
			// A null material shows the empty avatar and hides the count label.
			Texture img = Resources.Load("Textures/UnitThumbNails/avatar_empty")as Texture;
			m_texture.SetTexture(img);
			m_itemcount.gameObject.SetActive(false);
		}
	}
	
	public void DisplayMaterialData(string name,uint itemid,int maxcount=0)
	{
		var item = GameUtility.GetGamePlayer().GetEvolutionItemFromInventory(itemid);

		m_itemcount.gameObject.SetActive(true);
		
		if (maxcount>0)
		{
			if (m_itemcount!=null)
			m_itemcount.text = item==null?
				string.Format("{0} / {1}",0,maxcount):
				string.Format("{0} / {1}",item.amount,maxcount);
			
			// Red appears only when the player holds none, for example "0 / 3". Any positive
			// amount is white, even if it is below maxcount.
			if (item==null || item.amount<=0)
			{
				m_itemcount.color=Color.red;
			}
			else
			{
				m_itemcount.color =Color.white;
			}	
		}
		else
		{
			if (m_itemcount!=null) m_itemcount.text = item==null?
				"0":
				item.amount.ToString();
			
			if (m_itemname!=null)m_itemname.text = Text.Get(name);
		}
	}
	
	public void SetCountLabel(string value)
	{
		m_itemcount.text = value;
		m_itemcount.color =Color.white;
	}
}
