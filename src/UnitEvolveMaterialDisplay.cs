/*
 * Builds a grid of evolution materials on Awake from the evo_material_list meta table. Each grid
 * cell is a copy of the template, filled through UnitEvolveMaterial. The last list entry is kept
 * out of the grid and shown in the separate m_bestMat slot. The back handler restores the squad
 * frame on the HUD and plays the return transition clip.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityExtensions;

public class UnitEvolveMaterialDisplay : MonoBehaviour 
{
	[SerializeField]
	private Animation m_animation;
	
	[SerializeField]
	GameObject m_template; //the prefab
	
	[SerializeField]
	GameObject m_bestMat;
	
	[SerializeField]
	Transform m_startpos;
	
	[SerializeField]
	int m_width;
	
	[SerializeField]
	int m_height;
	
	[SerializeField]
	int m_gap;
	
	[SerializeField]
	int m_hgap;
	
	private HUDService m_service;
	
	//list for the evolution mat
	List<MEvolutionMaterial> m_evoMatList;
	
	private void OnEnable()
	{
	}
	
	void Awake () 
	{
		m_service =EvbeDor.Service.Get<HUDService>();
		m_evoMatList = new List<MEvolutionMaterial> ();
		PopulateMaterial ();
		// The template is hidden only after the copies are made, so the copies keep whatever
		// active state the template had when they were created.
		m_template.SetActive (false);
	}
	
	private void PopulateMaterial ()
	{
		var player = GameUtility.GetGamePlayer ();
				
		var evoMatTable = GameUtility.GetMetaManager ().GetMetaTable ("evo_material_list") 
			as EvbeDor.MetaTable<MEvolutionMaterial>;
		
		if (evoMatTable == null || evoMatTable.data.Count <= 0) {
			D.Error ("Error: EvoMaterialTable not found or empty");
			return;
		}
		
		var matList = evoMatTable.data;
			
		// Entries are fetched by the string keys "1" up to the entry count, in order, so list
		// index i holds key i+1.
		for (int i=1;i<=matList.Count;i++)
		{
			m_evoMatList.Add(matList[i.ToString()]);
		}
				
		CreateDisplayObject ();
	}
	
	
	private void CreateDisplayObject ()
	{
		for (int j=0;j<m_height;j++)
		{
			for (int i=0;i<m_width;i++)
			{
				// Cells fill row by row. For example, with width 4, row 1 column 2 gets index 6.
				// Filling stops before the last index, which belongs to m_bestMat.
				var count = j*m_width+i;
				
				if (count>=m_evoMatList.Count-1)break;
			
				// create instances of the prefab
				var obj = Instantiate (m_template) as GameObject;
					
				// parent the instances to the evo materials
				obj.transform.parent = this.transform;
	
				// set instance position
				obj.transform.localPosition = m_startpos.localPosition+new Vector3(i*m_gap,j*m_hgap,0);
				obj.transform.localScale = Vector3.one;
			
				// Populate the prefab with info from the evo table
				var item = obj.GetComponent<UnitEvolveMaterial>();
				item.SetMaterialData(m_evoMatList[count]);
			}
		}
		
		// handle best meterail differently
		if (m_bestMat!=null)
		{
			m_bestMat.GetComponent<UnitEvolveMaterial>().SetMaterialData(m_evoMatList[m_evoMatList.Count-1]);
		}
	}
	
	// event handling
	private void OnBack()
	{
		m_service.ShowSquadFrame(true);
		m_animation.TryPlayClip("Transition_EvolveMaterialList_back");
	}
}
