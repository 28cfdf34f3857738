// One squad card of the squad page: the five slots of a formation of unit IDs (0 for an empty slot) as
// ThumbNodes, the squad's cost against the team cost cap and its HP, attack and recovery totals, and the
// leader (slot 0) with its leader skill.
using System.Collections.Generic;
using UnityEngine;

public class SquadNode : MonoBehaviour
{
	[SerializeField] private ThumbNode[] m_thumbs = new ThumbNode[BH6Constants.FORMATION_SIZE];
	[SerializeField] private UILabel m_cost;
	[SerializeField] private UILabel m_hp;
	[SerializeField] private UILabel m_attack;
	[SerializeField] private UILabel m_recovery;
	[SerializeField] private UILabel m_leaderName;
	[SerializeField] private UILabel m_leaderSkill;
	[SerializeField] private UILabel m_leaderSkillDescription;

	/// <summary>
	/// Fills the slots from formation; with tappable the slots take taps and holds.
	/// </summary>
	public void SetData(List<int> formation, bool tappable)
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		int cost = 0, hp = 0, attack = 0, recovery = 0;
		for (int i = 0; i < m_thumbs.Length; i++)
		{
			Unit unit = (i < formation.Count && formation[i] > 0) ? player.GetUnit((uint)formation[i]) : null;
			if (unit != null)
			{
				cost += unit.getMetaUnit().Cost;
				hp += unit.GetTotalHP();
				attack += unit.GetTotalAttack();
				recovery += unit.GetTotalRecovery();
			}
			if (m_thumbs[i] != null)
			{
				m_thumbs[i].SetData(i, unit, tappable);
			}
		}
		SetLabel(m_cost, string.Format("{0}/{1}", cost, player.team_capacity_cap));
		SetLabel(m_hp, hp.ToString());
		SetLabel(m_attack, attack.ToString());
		SetLabel(m_recovery, recovery.ToString());
	}

	/// <summary>
	/// Shows the leader of formation (slot 0) and its leader skill.
	/// </summary>
	public void SetLeaderData(List<int> formation)
	{
		Unit leader = (formation.Count > 0 && formation[0] > 0) ? GameUtility.GetGamePlayer().GetUnit((uint)formation[0]) : null;
		MUnitMasterSkill skill = (leader != null) ? leader.getMetaUnit().GetLeaderSkill() : null;
		SetLabel(m_leaderName, leader != null ? Text.Get(leader.getMetaUnit().UnitName) : string.Empty);
		SetLabel(m_leaderSkill, skill != null ? Text.Get(skill.SkillName) : Text.Get("BM_UDD_NO_LEADER_SKILL"));
		SetLabel(m_leaderSkillDescription, skill != null ? Text.Get(skill.SkillDescription) : string.Empty);
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
