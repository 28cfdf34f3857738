/*
 * Fills a unit detail panel from the assigned Unit. DisplayData reads total stats into baseStats,
 * writes the level, name, id, cost and class labels into fixed slots of m_statsDisplay, then calls
 * DisplayStars, DisplayElementType and DisplaySkill. The labels are used by position: 0 level, 1
 * to 3 HP, attack and recovery, 4 cost, 5 id, 6 name, 8 class, 9 to 12 active skill, and 13 and 15
 * leader skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitDetailInfo : MonoBehaviour {

    [SerializeField] private UILabel[] m_statsDisplay;
    [SerializeField] private UISprite m_logo;
    [SerializeField] private int m_gap;
    [SerializeField] private GameObject[] m_star;

    private GameObject m_unitObj;
    private Unit m_unitData;
    private List<GameObject> m_starList = new List<GameObject>();

    /// <summary>
    /// Holds HP, attack and recovery in slots 0 to 2; slot 3 is not written here.
    /// </summary>
    int[] baseStats = new int[4];

    public Unit UnitData
    {
        get { return m_unitData; }
        set { m_unitData = value; }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    private void ClearStars()
    {
        foreach (GameObject obj in m_star)
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Shows filled stars up to the rarity and hides the rest; e.g. rarity 3, max 5 and six star
    /// objects: stars 0 to 2 are filled and active, 3 and 4 get the empty sprite but are then
    /// hidden, and 5 is hidden.
    /// </summary>
    private void DisplayStars(int rarity, int maxRarity)
    {
        ClearStars();
        for (int i = 0; i < m_star.Length; i++)
        {
            if (i < maxRarity)
            {
                m_star[i].SetActive(true);
                if (i < rarity)
                {
                    m_star[i].GetComponent<UISprite>().spriteName = "rarity_star";
                }
                else
                {
                    m_star[i].GetComponent<UISprite>().spriteName = "rarity_star_empty";
                    m_star[i].SetActive(false);
                }
                // MakePixelPerfect resizes the sprite to match the image just set.
                m_star[i].GetComponent<UISprite>().MakePixelPerfect();
            }
            else
            {
                m_star[i].SetActive(false);
            }
        }
    }


    private void DisplayElementType()
    {
        if (m_logo != null)
        {
            // Maps each element to its orb sprite; an element not listed leaves the logo sprite
            // unchanged.
            switch ((int)m_unitData.getMetaUnit().UnitElement)
            {
                case (int)Unit.ElementType.Fire:
                    m_logo.spriteName = "green_orbs";
                    break;
                case (int)Unit.ElementType.Dark:
                    m_logo.spriteName = "red_orbs";
                    break;
                case (int)Unit.ElementType.Water:
                    m_logo.spriteName = "blue_orbs";
                    break;
                case (int)Unit.ElementType.Star:
                    m_logo.spriteName = "yellow_orbs";
                    break;
                case (int)Unit.ElementType.Light:
                    m_logo.spriteName = "purple_orbs";
                    break;
            }
        }
     }

    private void DisplaySkill()
    {
        MUnitMasterSkill skill = m_unitData.getMetaUnit().GetActiveSkill();
        // Active skill labels use slots 9 to 12, so the method returns unless the array has at
        // least 13 entries.
        if (m_statsDisplay.Length <= 12)
        {
            return;
        }

        if (skill != null)
        {
            if (m_statsDisplay[9] != null)
            {
                m_statsDisplay[9].text = Text.Get(skill.SkillName);
            }

            if (m_statsDisplay[11] != null)
            {
                m_statsDisplay[11].text = Text.Get(skill.SkillDescription);
            }

            if (m_statsDisplay[10] != null)
            {
                // Shows the owned unit's skill level and the cooldown computed for that level
                // rather than base meta values.
                m_statsDisplay[10].text = UnitData.skill_level.ToString();
            }

            if (m_statsDisplay[12] != null)
            {
                m_statsDisplay[12].text = UnitData.GetActiveSkillCooldownWithSkillLevel().ToString();
            }
        }
        else
        {
            // Without an active skill the name slot shows a localized placeholder and the other
            // three slots are cleared.
            m_statsDisplay[9].text = Text.Get("BM_UDD_NO_ACTIVE_SKILL");
            m_statsDisplay[11].text = string.Empty;
            m_statsDisplay[10].text = string.Empty;
            m_statsDisplay[12].text = string.Empty;
        }

        // The leader skill needs slot 15, so the array must have at least 16 entries.
        if (m_statsDisplay.Length <= 15)
        {
            return;
        }

        MUnitMasterSkill leaderSkill = m_unitData.getMetaUnit().GetLeaderSkill();
        if (leaderSkill != null)
        {
            if (m_statsDisplay[13] != null)
            {
                m_statsDisplay[13].text = Text.Get(leaderSkill.SkillName);
            }

            if (m_statsDisplay[15] != null)
            {
                m_statsDisplay[15].text = Text.Get(leaderSkill.SkillDescription);
            }
        }
        else
        {
            m_statsDisplay[13].text = Text.Get("BM_UDD_NO_LEADER_SKILL");
            m_statsDisplay[15].text = string.Empty;
        }
    }

    public void DisplayData()
    {
        // Without unit data the panel keeps whatever it showed before.
        if (m_unitData == null)
            return;

        baseStats[0] = m_unitData.GetTotalHP();
        baseStats[1] = m_unitData.GetTotalAttack();
        baseStats[2] = m_unitData.GetTotalRecovery();

        // The UnityEngine.Object bool check skips unassigned labels; slots 1 to 3 in the loop
        // below are written without this check.
        if (m_statsDisplay[0])
        {
            m_statsDisplay[0].text = string.Format("{0}/{1}", m_unitData.GetLevel(), m_unitData.getMetaUnit().MaxLevel);
        }

        if (m_statsDisplay[6])
        {
            m_statsDisplay[6].text = Text.Get(m_unitData.getMetaUnit().UnitName);
        }

        if (m_statsDisplay[5])
        {
            m_statsDisplay[5].text = string.Format("#{0}", m_unitData.unit_id);
        }

        if (m_statsDisplay[4])
        {
            m_statsDisplay[4].text = m_unitData.getMetaUnit().Cost.ToString();
        }

        if (m_statsDisplay[8])
        {
            m_statsDisplay[8].text = Text.Get(m_unitData.GetMetaClassType().Name);
        }

        DisplayStars(UnitData.getMetaUnit().RarityTier, UnitData.getMetaUnit().MaxRarityTier);

        // Label i shows baseStats[i - 1]; e.g. label 1 shows HP and label 3 shows recovery.
        for (int i = 1; i < 4; i++)
        {
            m_statsDisplay[i].text = baseStats[i - 1].ToString();
        }

        DisplayElementType();
        DisplaySkill();

    }
}
