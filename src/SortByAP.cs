using System.Collections.Generic;

class SortByAP : IComparer<PuzzleHint.AttackTypeAndPower>
{
    public SortByAP()
    {

    }

    /// <summary>
    /// Orders by attackPower, highest first: lhs 5 against rhs 3 returns -1, so 5 sorts earlier;
    /// equal powers return 0.
    /// </summary>
    public int Compare(PuzzleHint.AttackTypeAndPower lhs, PuzzleHint.AttackTypeAndPower rhs)
    {
        if (lhs.attackPower < rhs.attackPower) return 1;

        else if (lhs.attackPower > rhs.attackPower) return -1;

        else return 0;
    }
  
}
