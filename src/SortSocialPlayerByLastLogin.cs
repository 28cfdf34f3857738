// Orders players by their last login, the most recent first.
using System.Collections.Generic;

public class SortSocialPlayerByLastLogin : IComparer<SocialPlayer>
{
	public int Compare(SocialPlayer lhs, SocialPlayer rhs)
	{
		return rhs.lastLoginTime.CompareTo(lhs.lastLoginTime);
	}
}
