/// <summary>
/// Decides whether the two-star and three-star objectives of a battle are met and stores the
/// answers for STAR_TWO and STAR_THREE, once per call to InitData. Each objective type is sent to a
/// check that compares a requirement with counters from the BattleAchievementTracker singleton, or
/// with the quest's leader card and the selected formation. The results are snapshots of the
/// tracker and squad at the moment InitData runs. InitData therefore has to be called after the
/// battle's counters are final, and again if they change.
/// </summary>
public class StarGrading
{
    /// <summary>
    /// Index 0 holds the two-star result and index 1 the three-star result; both stay false until
    /// InitData runs.
    /// </summary>
    private bool[] star = new bool[2];

    /// <summary>
    /// Set by InitData. Changing these later does not update the stored results.
    /// </summary>
    public SecureInt m_starReq2;

    public SecureInt m_starReq3;

    private BattleData.STAR_OBJECTIVE m_objType2;

    private BattleData.STAR_OBJECTIVE m_objType3;

    public MLevelStats levelstats;

    public BattleData.STAR_OBJECTIVE STAR2OBJECTIVE
    {
        get
        {
            return m_objType2;
        }
    }

    public BattleData.STAR_OBJECTIVE STAR3OBJECTIVE
    {
        get
        {
            return m_objType3;
        }
    }

    /// <summary>
    /// Returns the cached result and does not re-check the tracker.
    /// </summary>
    public bool STAR_TWO
    {
        get
        {
            return star[0];
        }
    }

    public bool STAR_THREE
    {
        get
        {
            return star[1];
        }
    }

    /// <summary>
    /// The constructor only stores the level stats; no star is evaluated until InitData runs.
    /// </summary>
    public StarGrading(MLevelStats _levelstats)
    {
        levelstats = _levelstats;
    }

    /// <summary>
    /// Stores the objective types and counts, then evaluates both at once. Calling it again
    /// overwrites both results.
    /// </summary>
    public void InitData(BattleData.STAR_OBJECTIVE obj2, SecureInt requiredCount2, BattleData.STAR_OBJECTIVE obj3, SecureInt requiredCount3)
    {
        m_objType2 = obj2;
        m_objType3 = obj3;
        m_starReq2 = requiredCount2;
        m_starReq3 = requiredCount3;
        star[0] = ValidityCheck(m_objType2, m_starReq2);
        star[1] = ValidityCheck(m_objType3, m_starReq3);
    }

    /// <summary>
    /// Maps each objective to its check. Single-color objectives pass a one-element list, and any
    /// objective not listed falls to the default and yields false.
    /// </summary>
    private bool ValidityCheck(BattleData.STAR_OBJECTIVE obj, SecureInt count)
    {
        switch (obj)
        {
            case BattleData.STAR_OBJECTIVE.BURST_RED_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kRed);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_BLUE_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kBlue);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_GREEN_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kGreen);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_YELLOW_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kYellow);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_PURPLE_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kPurple);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_HEAL_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kPink);
                    return BurstColorGem(tiles, count);
                }
            // Multi-color objectives need each color to reach the count on its own, not in total.
            // With a count of 10, red 12, blue 10 and green 9 fail because green is short.
            case BattleData.STAR_OBJECTIVE.BURST_RED_BLUE_GREEN_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kRed);
                    tiles.Add(Tile.TileType.kBlue);
                    tiles.Add(Tile.TileType.kGreen);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_PURPLE_YELLOW_GEMS:
                {
                    var tiles = new System.Collections.Generic.List<Tile.TileType>();
                    tiles.Add(Tile.TileType.kPurple);
                    tiles.Add(Tile.TileType.kYellow);
                    return BurstColorGem(tiles, count);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHIN_MOVES:
                {
                    return KillBossWithinMoves(count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_COMBO:
                {
                    return BurstCombo(count);
                }
            case BattleData.STAR_OBJECTIVE.WIN_WITHIN_MOVES:
                {
                    return WinWithinMoves(count);
                }
            case BattleData.STAR_OBJECTIVE.FORM_LINE_GEMS:
                {
                    return BurstLineGem(count);
                }
            case BattleData.STAR_OBJECTIVE.FORM_BLASTER_GEMS:
                {
                    return BurstBlasterGem(count);
                }
            case BattleData.STAR_OBJECTIVE.FORM_HYPER_GEMS:
                {
                    return BurstHyperGem(count);
                }
            // The formation checks ignore count, except the rarity and unit-count objectives,
            // which cast it to int.
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_ONLY_RED_UNITS:
                {
                    return CheckWithOnlyColor(MUnit.enumUnitElement.eRED);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_ONLY_BLUE_UNITS:
                {
                    return CheckWithOnlyColor(MUnit.enumUnitElement.eBLUE);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_ONLY_GREEN_UNITS:
                {
                    return CheckWithOnlyColor(MUnit.enumUnitElement.eGREEN);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_ONLY_YELLOW_UNITS:
                {
                    return CheckWithOnlyColor(MUnit.enumUnitElement.eYELLOW);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_ONLY_PURPLE_UNITS:
                {
                    return CheckWithOnlyColor(MUnit.enumUnitElement.ePURPLE);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_X_OR_LESS_STAR_UNITS:
                {
                    return CheckWithRarity((int)count);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_X_OR_LESS_UNITS:
                {
                    return CheckUnitCountBelow((int)count);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_RED_UNITS:
                {
                    return CheckWithoutColor(MUnit.enumUnitElement.eRED);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_BLUE_UNITS:
                {
                    return CheckWithoutColor(MUnit.enumUnitElement.eBLUE);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_GREEN_UNITS:
                {
                    return CheckWithoutColor(MUnit.enumUnitElement.eGREEN);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_YELLOW_UNITS:
                {
                    return CheckWithoutColor(MUnit.enumUnitElement.eYELLOW);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITHOUT_PURPLE_UNITS:
                {
                    return CheckWithoutColor(MUnit.enumUnitElement.ePURPLE);
                }
            case BattleData.STAR_OBJECTIVE.TOTAL_MORE_THAN_X_DAMAGE:
                {
                    return DealTotalDamage(count);
                }
            case BattleData.STAR_OBJECTIVE.TOTAL_MORE_THAN_X_HEALING:
                {
                    return TotalHeal(count);
                }
            case BattleData.STAR_OBJECTIVE.BURST_POWER_GEMS:
                {
                    return BurstPowerGems(count);
                }
            case BattleData.STAR_OBJECTIVE.WIN_WITH_X_OR_MORE_HP_LEFT:
                {
                    return WinWithHP(count);
                }
            case BattleData.STAR_OBJECTIVE.USE_ANY_SKILL_X_AMOUNT_OF_TIMES:
                {
                    return UnitSkillUsed(count);
                }
            case BattleData.STAR_OBJECTIVE.KILL_BOSS_WITH_A_SKILL:
                {
                    return KillBossWithSkill(count);
                }
            case BattleData.STAR_OBJECTIVE.DO_NOT_USE_UNIT_SKILLS:
                {
                    return NoSkillUsed();
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// Fails if the quest's leader card or any non-null formation unit has the given element. A
    /// missing quest id or leader card skips the leader test, so an empty formation with no leader
    /// passes.
    /// </summary>
    bool CheckWithoutColor(MUnit.enumUnitElement color)
    {
        var result = true;

        // The short-circuit && keeps getMetaUnit from being called on a null quest id or leader
        // card.
        var leaderColor = QuestStatus.m_currentaID != null && QuestStatus.m_currentaID.leaderCard != null &&
                          QuestStatus.m_currentaID.leaderCard.getMetaUnit().UnitElement == color;
        if (leaderColor)
        {
            result = false;
        }

        // The loop continues after a failure, and result only ever moves from true to false.
        foreach (var unit in GameUtility.GetGamePlayer().GetSelectedFormation())
        {
            if (unit == null)
            {
                continue;
            }

            var sameColor = unit.getMetaUnit().UnitElement == color;

            if (sameColor)
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Mirrors CheckWithoutColor: it fails when the leader or any non-null formation unit has a
    /// different element. Empty slots and a missing leader do not count against it.
    /// </summary>
    bool CheckWithOnlyColor(MUnit.enumUnitElement color)
    {
        var result = true;

        var leaderDifferentColor = QuestStatus.m_currentaID != null && QuestStatus.m_currentaID.leaderCard != null &&
                                   QuestStatus.m_currentaID.leaderCard.getMetaUnit().UnitElement != color;
        if (leaderDifferentColor)
        {
            result = false;
        }

        foreach (var unit in GameUtility.GetGamePlayer().GetSelectedFormation())
        {
            if (unit == null)
            {
                continue;
            }

            var differentColor = unit.getMetaUnit().UnitElement != color;

            if (differentColor)
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Passes only when no unit, leader included, has a RarityTier above rarity, and ties pass.
    /// With rarity 3, a squad of tier-3 units passes, while a single tier-4 unit makes it fail.
    /// </summary>
    bool CheckWithRarity(int rarity)
    {
        var result = true;

        var higherRarity = QuestStatus.m_currentaID != null && QuestStatus.m_currentaID.leaderCard != null &&
            QuestStatus.m_currentaID.leaderCard.getMetaUnit().RarityTier > rarity;
        if (higherRarity)
        {
            result = false;
        }

        foreach (var unit in GameUtility.GetGamePlayer().GetSelectedFormation())
        {
            if (unit == null)
            {
                continue;
            }

            var differentColor = unit.getMetaUnit().RarityTier > rarity;

            if (differentColor)
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Counts only non-null formation slots, not the leader, and the limit is inclusive: with count
    /// 3, three units pass and four fail.
    /// </summary>
    bool CheckUnitCountBelow(int count)
    {
        var result = true;

        var units = 0;

        foreach (var unit in GameUtility.GetGamePlayer().GetSelectedFormation())
        {
            if (unit != null)
            {
                units++;
            }
        }

        if (units > count)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Checks every color in the list, and result stays true only if each one meets the
    /// requirement.
    /// </summary>
    private bool BurstColorGem(System.Collections.Generic.List<Tile.TileType> tileType, SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        var result = true;

        foreach (var _tiletype in tileType)
        {
            // temp defaults to true, so a tile type outside the switch never makes the check fail.
            bool temp = true;

            switch (_tiletype)
            {
                case Tile.TileType.kRed:
                    temp = tracker.GemBurstRed >= requiredNumber;
                    break;
                case Tile.TileType.kGreen:
                    temp = tracker.GemBurstGreen >= requiredNumber;
                    break;
                case Tile.TileType.kBlue:
                    temp = tracker.GemBurstBlue >= requiredNumber;
                    break;
                case Tile.TileType.kYellow:
                    temp = tracker.GemBurstYellow >= requiredNumber;
                    break;
                case Tile.TileType.kPurple:
                    temp = tracker.GemBurstPurple >= requiredNumber;
                    break;
                case Tile.TileType.kPink:
                    temp = tracker.GemBurstHeal >= requiredNumber;
                    break;
                default:
                    break;
            }

            // The non-short-circuit &= still evaluates later colors after one has failed.
            result &= temp;
        }

        return result;
    }

    /// <summary>
    /// Uses only the moves of the final wave, with an inclusive limit; WinWithinMoves uses the move
    /// count of the whole battle.
    /// </summary>
    private bool KillBossWithinMoves(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.MovesOnLastWave <= requiredNumber;
    }

    /// <summary>
    /// This check and the counter checks below pass when the tracker value is at least the
    /// requirement; only the two move limits use at most.
    /// </summary>
    private bool BurstCombo(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.ComboCount >= requiredNumber;
    }

    /// <summary>
    /// The limit is inclusive across the whole battle: with 20 allowed, 20 moves pass and 21 fail.
    /// </summary>
    private bool WinWithinMoves(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.MoveCount <= requiredNumber;
    }

    private bool BurstLineGem(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.GemBurstLine >= requiredNumber;
    }

    private bool BurstBlasterGem(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.GemBurstBlaster >= requiredNumber;
    }

    private bool BurstHyperGem(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.GemBurstHyper >= requiredNumber;
    }

    private bool UnitSkillUsed(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.UnitSkillsUsed >= requiredNumber;
    }

    /// <summary>
    /// The count argument is not read; the tracker's flag alone decides.
    /// </summary>
    private bool KillBossWithSkill(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.SkillKilledBoss;
    }

    /// <summary>
    /// Requires exactly zero skill uses, whatever count was configured.
    /// </summary>
    private bool NoSkillUsed()
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.UnitSkillsUsed == 0;
    }

    /// <summary>
    /// Scales the end ratio by 100 so the requirement reads as a percentage. A ratio of 0.45 gives
    /// 45 and fails a requirement of 50, while 0.5 gives 50 and meets it.
    /// </summary>
    private bool WinWithHP(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return (tracker.HPRatioOnEnd * 100) >= ((int)requiredNumber);
    }

    /// <summary>
    /// Adds line, blaster and hyper bursts into one total: 2 line, 1 blaster and 1 hyper give 4,
    /// which meets a requirement of 4.
    /// </summary>
    private bool BurstPowerGems(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.GemBurstBlaster + tracker.GemBurstHyper + tracker.GemBurstLine >= requiredNumber;
    }

    /// <summary>
    /// Compares the damage summed over the whole battle, inclusively.
    /// </summary>
    private bool DealTotalDamage(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.DamageTotalBattle >= requiredNumber;
    }

    private bool TotalHeal(SecureInt requiredNumber)
    {
        BattleAchievementTracker tracker = BattleAchievementTracker.Instance;
        return tracker.HealTotalBattle >= requiredNumber;
    }
}
