/*
 * Shows a unit's static data (name, ID, element orb, rarity stars, base stats, class, active skill
 * and leader skill) on three tabbed panels. Init fills every widget from the unit's meta data in
 * one pass. The three tab handlers then keep exactly one of the stats, skill and leader-skill
 * panels visible. No state is kept between calls besides the widget contents, so Init can be
 * called again to show a different unit.
 */
using UnityEngine;
using UnityExtensions;

public class GachaAnimationUnitInfoDisplay : MonoBehaviour
{
    [SerializeField]
    private GameObject m_statsPanel;

    [SerializeField]
    private GameObject m_skillPanel;

    [SerializeField]
    private GameObject m_leaderSkillPanel;

    [SerializeField]
    private UILabel m_nameLabel;

    [SerializeField]
    private UILabel m_idLabel;

    [SerializeField]
    private UISprite m_icon;

    [SerializeField]
    private UISprite[] m_starList;

    [SerializeField]
    private UILabel m_levelLabel;

    [SerializeField]
    private UILabel m_hpLabel;

    [SerializeField]
    private UILabel m_atkLabel;

    [SerializeField]
    private UILabel m_recLabel;

    [SerializeField]
    private UILabel m_costLabel;

    [SerializeField]
    private UILabel m_typeLabel;

    [SerializeField]
    private UILabel m_skillNameLabel;

    [SerializeField]
    private UILabel m_skillDescriptionLabel;

    [SerializeField]
    private UILabel m_skillLevelLabel;

    [SerializeField]
    private UILabel m_skillCooldownLabel;

    [SerializeField]
    private UILabel m_lskillNameLabel;

    [SerializeField]
    private UILabel m_lskillDescriptionLabel;

    [SerializeField]
    private UILabel m_lskillLevelLabel;

    [SerializeField]
    private UILabel m_lskillCooldownLabel;

    public void Init(Unit unit)
    {
        // Name, ID, element, rarity, level cap, minimum stats and cost all come from this meta
        // record. Only the class name, skill level and cooldown are read from the unit itself.
        MUnit meta_unit = unit.getMetaUnit();
        this.m_nameLabel.text = Text.Get(meta_unit.UnitName);
        this.m_idLabel.text = "#" + meta_unit.ID;
        // Each of the five listed elements maps to its own orb sprite. Any other element value
        // leaves the icon with whatever sprite it already had.
        if (meta_unit.UnitElement == MUnit.enumUnitElement.eBLUE)
        {
            this.m_icon.spriteName = "blue_orbs";
        }
        else
        {
            if (meta_unit.UnitElement == MUnit.enumUnitElement.eGREEN)
            {
                this.m_icon.spriteName = "green_orbs";
            }
            else
            {
                if (meta_unit.UnitElement == MUnit.enumUnitElement.ePURPLE)
                {
                    this.m_icon.spriteName = "purple_orbs";
                }
                else
                {
                    if (meta_unit.UnitElement == MUnit.enumUnitElement.eRED)
                    {
                        this.m_icon.spriteName = "red_orbs";
                    }
                    else
                    {
                        if (meta_unit.UnitElement == MUnit.enumUnitElement.eYELLOW)
                        {
                            this.m_icon.spriteName = "yellow_orbs";
                        }
                    }
                }
            }
        }
        // There are five fixed slots, so m_starList needs at least five entries. Slots below
        // MaxRarityTier are shown, and those below RarityTier are filled. With MaxRarityTier 4 and
        // RarityTier 2, stars 0 and 1 are full, 2 and 3 are empty, and 4 is hidden.
        for (int i = 0; i < 5; i++)
        {
            if (i < meta_unit.MaxRarityTier)
            {
                this.m_starList[i].gameObject.SetActive(true);
                if (i < meta_unit.RarityTier)
                {
                    (this.m_starList[i]).SetSprite("rarity_star", true, 0);
                }
                else
                {
                    (this.m_starList[i]).SetSprite("rarity_star_empty", true, 0);
                }
            }
            else
            {
                this.m_starList[i].gameObject.SetActive(false);
            }
        }
        // The level is always shown as "1/" plus the cap, paired with the Min stat values below it
        // rather than anything that depends on the unit's level.
        this.m_levelLabel.text = "1/" + meta_unit.MaxLevel.ToString();
        this.m_hpLabel.text = meta_unit.MinHP.ToString();
        this.m_atkLabel.text = meta_unit.MinAttack.ToString();
        this.m_recLabel.text = meta_unit.MinRecovery.ToString();
        this.m_costLabel.text = meta_unit.Cost.ToString();
        this.m_typeLabel.text = unit.GetMetaClassType().Name;
        MUnitMasterSkill active_skill = unit.getMetaUnit().GetActiveSkill();
        // With no active skill, the name and description are blanked but the level and cooldown
        // still read "0".
        if (active_skill == null)
        {
            this.m_skillNameLabel.text = string.Empty;
            this.m_skillDescriptionLabel.text = string.Empty;
            this.m_skillLevelLabel.text = "0";
            this.m_skillCooldownLabel.text = "0";
        }
        else
        {
            this.m_skillNameLabel.text = Text.Get(active_skill.SkillName);
            this.m_skillDescriptionLabel.text = Text.Get(active_skill.SkillDescription);
            this.m_skillLevelLabel.text = unit.skill_level.ToString();
            // The cooldown comes from the unit, adjusted for its skill level, not from the skill
            // record.
            this.m_skillCooldownLabel.text = unit.GetActiveSkillCooldownWithSkillLevel().ToString();
        }
        // Leader skills only fill name and description; their level and cooldown labels are
        // cleared in both branches.
        MUnitMasterSkill leader_skill = unit.getMetaUnit().GetLeaderSkill();
        if (leader_skill == null)
        {
            this.m_lskillNameLabel.text = string.Empty;
            this.m_lskillDescriptionLabel.text = string.Empty;
            this.m_lskillLevelLabel.text = string.Empty;
            this.m_lskillCooldownLabel.text = string.Empty;
        }
        else
        {
            this.m_lskillNameLabel.text = Text.Get(leader_skill.SkillName);
            this.m_lskillDescriptionLabel.text = Text.Get(leader_skill.SkillDescription);
            this.m_lskillLevelLabel.text = string.Empty;
            this.m_lskillCooldownLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Each tab handler returns early when its own panel is already visible. Otherwise it shows its
    /// panel and hides the other two, so exactly one stays active.
    /// </summary>
    public void OnStatsTabClick(GameObject param)
    {
        if (this.m_statsPanel.activeSelf == true)
        {
            return;
        }
        this.m_statsPanel.SetActive(true);
        this.m_skillPanel.SetActive(false);
        this.m_leaderSkillPanel.SetActive(false);
    }

    public void OnSkillTabClick(GameObject param)
    {
        if (this.m_skillPanel.activeSelf == true)
        {
            return;
        }
        this.m_statsPanel.SetActive(false);
        this.m_skillPanel.SetActive(true);
        this.m_leaderSkillPanel.SetActive(false);
    }

    public void OnLeaderSkillTabClick(GameObject param)
    {
        if (this.m_leaderSkillPanel.activeSelf == true)
        {
            return;
        }
        this.m_statsPanel.SetActive(false);
        this.m_skillPanel.SetActive(false);
        this.m_leaderSkillPanel.SetActive(true);
    }
}
