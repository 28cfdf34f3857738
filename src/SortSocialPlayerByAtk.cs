// Orders players by their leader unit's attack, highest first. Players without a leader unit come last.
using System.Collections.Generic;

public class SortSocialPlayerByAtk : IComparer<SocialPlayer>
{
	public int Compare(SocialPlayer lhs, SocialPlayer rhs)
	{
		Unit l = lhs.leaderCard;
		Unit r = rhs.leaderCard;
		if (l == null || r == null)
		{
			return (l == null ? 1 : 0) - (r == null ? 1 : 0);
		}
		return r.GetTotalAttack().CompareTo(l.GetTotalAttack());
	}
}
