/*
 * Builds the list of evolution materials required by UnitSoloDisplay.unitdata and shows it in the
 * serialized slot objects, together with an evolve cost chosen by rarity tier. Refresh, which also
 * runs on enable, clears both lists before rebuilding them, so the public list properties always
 * reflect the latest rebuild.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class UnitEvolutionMaterialList : MonoBehaviour
{
	[SerializeField] private UILabel m_evolvecost;
	[SerializeField] private GameObject[] m_slots;
	
	private int m_cost;
	
	private List<UnitEvolveMaterial> m_evolveList = new List<UnitEvolveMaterial>();
	public List<UnitEvolveMaterial> MaterialList
	{
		get { return m_evolveList; }
	}
	
	private List<EvolveMaterial> m_materialList = new List<EvolveMaterial>();
	public List<EvolveMaterial> EvolveMaterialList
	{
		get { return m_materialList; }
	}

	/// <summary>
	/// One required material: its meta record, its ID and the count needed.
	/// </summary>
	public struct EvolveMaterial
	{
		public MEvolutionMaterial m_evm;
		public uint m_id;
		public int m_value;
	}

	public int Cost
	{
		get { return m_cost; }
	}
	
	void OnEnable()
	{
		Refresh();
	}
	
	void OnDisable()
	{
	}
	
	/// <summary>
	/// The cost only changes when the unit has a next evolution. Tiers 1 to 4 map to 10000, 30000,
	/// 50000 and 100000, and any tier above 4 costs 500000. A tier of 0 or below, or a unit with no
	/// next evolution, keeps the previous m_cost, which is still written to the label.
	/// </summary>
	public void ComputeCost()
	{
		var unit = UnitSoloDisplay.unitdata;
		
		if(unit.getMetaUnit().NextEvolve != 0)
        {
			int tier = unit.getMetaUnit().RarityTier;
			switch(tier)
            {
			
				case 1:
					m_cost = 10000;
					break;
				
				case 2:
					m_cost = 30000;
					break;
			
				case 3:
					m_cost = 50000;
					break;
				
				case 4:
					m_cost = 100000;
					break;
			
				default:
				
					break;
			}
		
			if(tier > 4)
            {
				m_cost = 500000;
			}
		}

		if (m_evolvecost != null)
        {
			m_evolvecost.text = m_cost.ToString();
		}
	}
	
	public void Refresh()
	{
		m_evolveList.Clear();
        m_materialList.Clear();

        Init();
	}
    
	private void Init()
	{
		CreateMaterialList();
		ComputeCost();
	}
	
	/// <summary>
	/// The i-th material goes into the i-th slot, and leftover slots are cleared with null and 0.
	/// For example, 2 materials and 4 slots fill slots 0 and 1 and blank slots 2 and 3. There must
	/// be at least as many slots as materials.
	/// </summary>
	private void PopulateDisplayList()
	{
		for(int i = 0; i < m_materialList.Count; i++)
        {
			m_evolveList[i].SetMaterialData(m_materialList[i].m_evm, m_materialList[i].m_value);
            D.Warn(string.Format("Populating Data: {0}, {1}, {2}", m_materialList[i].m_evm, m_materialList[i].m_id, m_materialList[i].m_value), false);
		}
		
		for(int i = m_materialList.Count; i < m_evolveList.Count; i++)
        {
			m_evolveList[i].SetMaterialData(null, 0);
		}
	}

	/// <summary>
	/// The requirement row is looked up by rarity tier and then narrowed by the unit's element to a
	/// map from material ID to count. Sorting after each add leaves the list in descending ID
	/// order. One UnitEvolveMaterial component is taken from each slot object.
	/// </summary>
	private void CreateMaterialList()
	{
		var unit = UnitSoloDisplay.unitdata;
		
		MEvolutionMaterialRequirement requirement = (MEvolutionMaterialRequirement)GameUtility.GetMetaManager().GetMetaObject(unit.getMetaUnit().RarityTier, GameConstant.TABLE_EVOLUTION_MATERIAL_REQ);

        Dictionary<uint, int> requiredMaterials = requirement.GetEvolutionMaterialRequirement((int)unit.getMetaUnit().UnitElement);
        D.Warn("Materials required count: " + requiredMaterials.Count, false);

        foreach(KeyValuePair<uint, int> kvp in requiredMaterials)
        {
            MEvolutionMaterial evm = (MEvolutionMaterial)GameUtility.GetMetaManager().GetMetaObject(kvp.Key, "evo_material_list");
            
			EvolveMaterial em;

            em.m_evm = evm;
            em.m_id = kvp.Key;
            em.m_value = kvp.Value;
            m_materialList.Add(em);
            m_materialList.Sort(new SortByID());
        }

		foreach(var slot in m_slots)
        {
			m_evolveList.Add(slot.GetComponent<UnitEvolveMaterial>());
		}

		PopulateDisplayList();
	}
	
	/// <summary>
	/// Writes fixed counts into the first two slots; it does nothing unless there are at least two
	/// slots.
	/// </summary>
	public void SetTutorialMaterialCount()
	{
		if(m_slots != null && m_slots.Length >= 2)
        {
			m_slots[0].GetComponent<UnitEvolveMaterial>().SetCountLabel("10/10");
			m_slots[1].GetComponent<UnitEvolveMaterial>().SetCountLabel("1/1");
		}
	}

	/// <summary>
	/// Orders by ID from high to low; for example, IDs 3, 7 and 5 sort as 7, 5, 3.
	/// </summary>
	private class SortByID : IComparer<EvolveMaterial>
	{
	    public int Compare(EvolveMaterial lhs, EvolveMaterial rhs)
		{
	        if (lhs.m_id < rhs.m_id)
	            return 1;
	        else if (lhs.m_id > rhs.m_id)
	            return -1;
	        else
	            return 0;
	    }
	}
}
