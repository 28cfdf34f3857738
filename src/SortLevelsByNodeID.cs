// Orders quest levels by the map node they sit on, lowest NodeId first.
using System.Collections.Generic;

public class SortLevelsByNodeID : IComparer<MLevelStats>
{
	public int Compare(MLevelStats lhs, MLevelStats rhs)
	{
		return lhs.NodeId.CompareTo(rhs.NodeId);
	}
}
