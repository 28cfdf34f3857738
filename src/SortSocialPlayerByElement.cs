// Orders players by their leader unit's element (MUnit.enumUnitElement order), then by attack, highest
// first. Players without a leader unit come last.
using System.Collections.Generic;

public class SortSocialPlayerByElement : IComparer<SocialPlayer>
{
	public int Compare(SocialPlayer lhs, SocialPlayer rhs)
	{
		Unit l = lhs.leaderCard;
		Unit r = rhs.leaderCard;
		if (l == null || r == null)
		{
			return (l == null ? 1 : 0) - (r == null ? 1 : 0);
		}
		int byElement = ((int)l.getMetaUnit().UnitElement).CompareTo((int)r.getMetaUnit().UnitElement);
		return byElement != 0 ? byElement : r.GetTotalAttack().CompareTo(l.GetTotalAttack());
	}
}
