/*
 * Fills a unit detail panel from the Unit held in displayUnit. DisplayData writes level, name, id,
 * cost, class and base HP, attack and recovery into an indexed label array, then sets the stars,
 * thumbnail, element orb, big frame, lock icon and the active and leader skill text. When
 * m_displayPrefab is set it also starts _DisplayData, which waits for the unit's asset bundle and
 * spawns the model under m_parent. displayUnit must be assigned before Start, which calls
 * DisplayData once; UpdateUnit changes the unit's XP and redraws. OnDisable destroys the spawned
 * model, the star objects and every child of m_parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityExtensions;
 
 public class UnitSoloDisplay : MonoBehaviour
 {
    [SerializeField] private float m_intervalTime    = 3.0f;
    /// <summary>
    /// Kept in the SecureInt wrapper and only stored and returned through GainedExp.
    /// </summary>
    SecureInt   m_gainExp         = (SecureInt)0;

    /// <summary>
    /// Indexed by the UnitInfo, ActiveSkill and LeaderSkill enums: 0-6 and 8 for unit info, 9-12
    /// for the active skill and 13-16 for the leader skill, with index 7 unnamed here. Entries may
    /// be null, and many writes skip null slots.
    /// </summary>
    [SerializeField] private UILabel[]                  m_statsDisplay;             //Labels that displays stats
    [SerializeField] private UISlider                   m_slider;                   //XP Slider
    [SerializeField] private UISprite                   m_logo;                     //Element Symbol
    [SerializeField] private UISprite                   m_lock;                     //Lock
    [SerializeField] private UITexture                  m_thumbnail;                //Icon
    [SerializeField] private UITexture                  m_frame;
    [SerializeField] private UITexture                  m_bigframe;
    [SerializeField] private UITexture                  m_portrait;

    [SerializeField] private bool                       m_flash = false;
    [SerializeField] private int                        m_gap;
    [SerializeField] private GameObject                 m_star;
    [SerializeField] private GameObject                 m_starParent;
    [SerializeField] private Transform                  m_starStarPos;
    [SerializeField] private float                      m_fillTime = 0f;            //Time to fill-up XP bar completely
    [SerializeField] private bool                       m_displayPrefab = true;
    [SerializeField] private UITexture                  m_bg;
    [SerializeField] private GameObject                 m_parent;
    [SerializeField] private GameObject                 m_lock_object;              //Lock indicator object

    GameObject                                          m_unitObj;
    Unit                                                m_displayunit;
    public static Unit                                  unitdata;                   
    Color[]                                             colors          = new Color[] { Color.white, Color.green };
    /// <summary>
    /// baseStats is indexed by StatsDisplayType (HP 0, attack 1, recovery 2). Index 3 is never
    /// assigned here, so it stays 0. bonusStats and bonusPercent run in parallel with it.
    /// </summary>
    int[]                                               baseStats       = new int[4];
    int[]                                               bonusStats      = new int[4];
    int[]                                               bonusPercent    = new int[4];

    /// <summary>
    /// OnDisable destroys and empties this list, so after a disable DisplayData skips the stars
    /// until the list is filled again.
    /// </summary>
    [SerializeField] List<GameObject>                   m_starList      = new List<GameObject>();


    float                                               m_progress;
    float                                               m_slidermax;

    public SecureInt GainedExp
    {
        get        { return m_gainExp; }
        set        { m_gainExp = value; }
    }
    public Unit displayUnit
    {
        get { return m_displayunit; }
        set { m_displayunit = value; }
    }
    void OnEnable()
    {
        // Each enable dims the background texture to 30% opacity.
        if (m_bg != null)
        {
            m_bg.alpha = 0.3f;
        }
    }

    void OnDisable()
    {
        // Removes the model spawned by _DisplayData.
        if (m_unitObj != null)
        {
            DestroyObject(m_unitObj);
        }

        if (m_starList.Count > 0)
        {
            foreach (GameObject star in m_starList)
            {
                Destroy(star);
            }

            m_starList.Clear();
        }

        if (m_parent != null && m_parent.transform.childCount > 0)
        {
            // Object destruction is deferred to the end of the frame, so destroying children while
            // iterating m_parent's transform still visits every child.
            foreach (Transform child in m_parent.transform)
            {
                DestroyObject(child.gameObject);
            }
        }
    }

    void Start()
    {
        // displayUnit must be set before the first frame; otherwise DisplayData logs an error and
        // draws nothing.
        D.Warn("Starting");
        DisplayData();
    }

    void UpdateUnit(params object[] data)
    {
        // data[0] is a level boxed as an int. The value GetLevelXP returns for data[0] - 1, minus
        // the current exp, is passed to AddEXP. For example, exp 120 and a returned 300 give
        // AddEXP(180). The panel is then redrawn.
        uint _newexp = m_displayunit.GetLevelXP((int)data[0] - 1);
        m_displayunit.AddEXP((int)_newexp - m_displayunit.exp);
        DisplayData();
    }

    void ChangeColor(Color textColor)
    {
        // Tints the HP, attack and recovery labels at indices 1-3.
        m_statsDisplay[1].color = textColor;
        m_statsDisplay[2].color = textColor;
        m_statsDisplay[3].color = textColor;
    }

    void ClearStars()
    {
        foreach (GameObject star in m_starList)
        {
            star.SetActive(false);
        }
    }

    /// <summary>
    /// Only stars below min(rarity, maxRarity) end up active with the filled sprite; every other
    /// star is hidden. For example, rarity 3, maxRarity 5 and six stars show stars 0-2 filled, give
    /// stars 3-4 the empty sprite but hide them, and hide star 5.
    /// </summary>
    void DisplayStars(int rarity, int maxRarity)
    {

        //Clear Active Stars
        ClearStars();

        //Control how many stars to appear
        for (int i = 0; i < m_starList.Count; i++)
        {
            //Checks against MAX_RARITY
            if (i < maxRarity)
            {
                //Turn on
                m_starList[i].SetActive(true);
                //Shows filled stars
                if (i < rarity)
                {
                    m_starList[i].GetComponent<UISprite>().SetSprite("rarity_star");
                }
                //Shows empty stars
                else
                {
                    m_starList[i].GetComponent<UISprite>().SetSprite("rarity_star_empty");
                    m_starList[i].SetActive(false);
                }
            }
            //Turn off
            else
            {
                m_starList[i].SetActive(false);
            }
        }
    }

    void computeStatsAfterBonus()
    {
        for (int i = 0; i < baseStats.Length; ++i)
        {
            float bonusPercentage   = bonusPercent[i] / 100f;
            // The bonus is base + base * percent / 100, truncated toward zero by the int cast:
            // base 333 at 10% gives 333 + 33 = 366. All four entries are computed, including the
            // unassigned index 3.
            bonusStats[i]           = baseStats[i] + ((int)(baseStats[i] * bonusPercentage));
        }
    }

    void DisplayLock()
    {  
        if (m_lock != null)
        {
            if (m_displayunit.is_locked)
            {
                m_lock.spriteName = "icon_lock"; 
            }
            else
            {
                m_lock.spriteName = "icon_unlock";
            }
        } 
    }

    void DisplayElementType()
    {
        // NONE and any unlisted element leave the sprite as it was.
        if (m_logo != null)
        {
            switch (m_displayunit.getMetaUnit().UnitElement)
            {
                case BrUnitMetaUnitPlus.ELEMENT_TYPE.NONE:
                    break;
                case BrUnitMetaUnitPlus.ELEMENT_TYPE.WOOD:
                    m_logo.spriteName           = "green_orbs";
                    break;
                case BrUnitMetaUnitPlus.ELEMENT_TYPE.FIRE:
                    m_logo.spriteName           = "red_orbs";
                    break;
                case BrUnitMetaUnitPlus.ELEMENT_TYPE.WATER:
                    m_logo.spriteName           = "blue_orbs";
                    break;
                case BrUnitMetaUnitPlus.ELEMENT_TYPE.LIGHT:
                    m_logo.spriteName           = "yellow_orbs";
                    break;
                case BrUnitMetaUnitPlus.ELEMENT_TYPE.DARK:
                    m_logo.spriteName           = "purple_orbs";
                    break;
                default:
                    break;
            }
        }
    }

    void DisplayUnit()
    {
        m_thumbnail.SetTexture(m_displayunit.GetIconThumbnailTexture());
    }

    void DisplayFrame()
    {
        if (m_bigframe == null) return;
        m_bigframe.SetTexture(m_displayunit.GetBigFrameTexture());
    }

    void DisplaySkill()
    {
        MUnitMasterSkill activeSkill = m_displayunit.getMetaUnit().GetActiveSkill();

        // Cooldown (12) is the highest ActiveSkill index, because the enum values are not in
        // declaration order. A shorter array skips both skill sections.
        if (m_statsDisplay.Length <= (int)ActiveSkill.Cooldown)
            return;
            
        // With an active skill, each non-null label gets the localized name and description, the
        // cooldown from GetActiveSkillCooldownWithSkillLevel and the unit's skill level. Without
        // one, the name label shows the localized no-skill text and the other three are blanked.
        if (activeSkill != null)
        {
            if (m_statsDisplay[(int)ActiveSkill.Name] != null) m_statsDisplay[(int)ActiveSkill.Name].text = Text.Get(activeSkill.SkillName);
            if (m_statsDisplay[(int)ActiveSkill.Description] != null) m_statsDisplay[(int)ActiveSkill.Description].text = Text.Get(activeSkill.SkillDescription);
            if (m_statsDisplay[(int)ActiveSkill.Cooldown] != null) m_statsDisplay[(int)ActiveSkill.Cooldown].text = displayUnit.GetActiveSkillCooldownWithSkillLevel().ToString();
            if (m_statsDisplay[(int)ActiveSkill.Skill_Level] != null) m_statsDisplay[(int)ActiveSkill.Skill_Level].text = displayUnit.skill_level.ToString();
        }
        else
        {
            m_statsDisplay[(int)ActiveSkill.Name].text = Text.Get("BM_UDD_NO_ACTIVE_SKILL");
            m_statsDisplay[(int)ActiveSkill.Description].text = string.Empty;
            m_statsDisplay[(int)ActiveSkill.Cooldown].text = string.Empty;
            m_statsDisplay[(int)ActiveSkill.Skill_Level].text = string.Empty;
                
        }

        // Leader skill labels sit at 13-16 and are skipped when the array stops before
        // LeaderSkill.Value1.
        if (m_statsDisplay.Length <= (int)LeaderSkill.Value1)
            return;
            
        MUnitMasterSkill leaderSkill = m_displayunit.getMetaUnit().GetLeaderSkill();

        if (leaderSkill != null)
        {
            if (m_statsDisplay[(int)LeaderSkill.Name] != null) m_statsDisplay[(int)LeaderSkill.Name].text = Text.Get(leaderSkill.SkillName);
            if (m_statsDisplay[(int)LeaderSkill.Description] != null) m_statsDisplay[(int)LeaderSkill.Description].text = Text.Get(leaderSkill.SkillDescription);
            // The value and skill-level labels are cleared in both branches, so only the name and
            // description ever carry leader skill text.
            if (m_statsDisplay[(int)LeaderSkill.Value1] != null) m_statsDisplay[(int)LeaderSkill.Value1].text = string.Empty;
            if (m_statsDisplay[(int)LeaderSkill.SkillLevel] != null) m_statsDisplay[(int)LeaderSkill.SkillLevel].text = string.Empty;
        }
        else
        {
            m_statsDisplay[(int)LeaderSkill.Name].text = Text.Get("BM_UDD_NO_LEADER_SKILL");
            m_statsDisplay[(int)LeaderSkill.Description].text = string.Empty;
            m_statsDisplay[(int)LeaderSkill.Value1].text = string.Empty;
            m_statsDisplay[(int)LeaderSkill.SkillLevel].text = string.Empty;
        }
    }

    public void DisplayData()
    {
        if (m_displayunit == null)
        {
            D.Error("Display Unit is missing");
            return;
        }

        // An empty label array skips all text. baseStats is filled only here, before the loop
        // below reads it.
        if (m_statsDisplay.Length > 0)
        {
            baseStats[(int)StatsDisplayType.HP] = m_displayunit.GetTotalHP();
            baseStats[(int)StatsDisplayType.ATTACK] = m_displayunit.GetTotalAttack();
            baseStats[(int)StatsDisplayType.RECOVERY] = m_displayunit.GetTotalRecovery();

            // These tests use UnityEngine.Object's bool conversion, which is false for null or
            // destroyed labels.
            if (m_statsDisplay[(int)UnitInfo.LEVEL])
            {
                m_statsDisplay[(int)UnitInfo.LEVEL].text = string.Format("{0}/{1}", m_displayunit.GetCurrentLevel(), m_displayunit.getMetaUnit().MaxLevel);
            }

            if (m_statsDisplay[(int)UnitInfo.NAME])
            {
                m_statsDisplay[(int)UnitInfo.NAME].text = Text.Get(m_displayunit.getMetaUnit().UnitName);
            }

            if (m_statsDisplay[(int)UnitInfo.ID])
            {
                m_statsDisplay[(int)UnitInfo.ID].text = string.Format("#{0}", m_displayunit.unit_id);
            }

            if (m_statsDisplay[(int)UnitInfo.COST])
            {
                m_statsDisplay[(int)UnitInfo.COST].text = m_displayunit.getMetaUnit().Cost.ToString();
            }

            if (m_statsDisplay[(int)UnitInfo.TYPENAME])
            {
                m_statsDisplay[(int)UnitInfo.TYPENAME].text = Text.Get(m_displayunit.GetMetaClassType().Name);
            }

            // Writes labels 1-3 from baseStats shifted by one: label 1 (HP) gets baseStats[0],
            // label 2 (ATK) baseStats[1] and label 3 (REC) baseStats[2].
            for (int i = 1; i < (int)UnitInfo.COST; i++)
            {
                m_statsDisplay[i].text = baseStats[i - 1].ToString();
            }
        }

        //Stars
        if (m_starList.Count > 0)
        {
            DisplayStars(m_displayunit.getMetaUnit().RarityTier, m_displayunit.getMetaUnit().MaxRarityTier);
        }

        DisplayUnit();

        if (m_displayPrefab)
        {
            // The model load runs as a separate task, and DisplayData goes on to the element,
            // frame, lock and skill steps without waiting for it.
            this.StartTask(_DisplayData());
        }

        DisplayElementType();
        DisplayFrame();
        DisplayLock();

        DisplaySkill();
    }

    IEnumerator _DisplayData()
    {
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();

        // Holds this coroutine until the unit's NB asset load finishes, so DisplayPrefab runs only
        // after it.
        yield return this.StartTask(unit_loader.loadSingleUnitFlow(m_displayunit.unit_id,
                                                                   UnitBundleLoader.UNIT_ASSET_TYPE.NB)).UntilDone;

        if (m_parent != null)
        {
            // Destroying the previous model stops repeated DisplayData calls, such as from
            // UpdateUnit, from leaving several models under m_parent.
            if (m_unitObj != null)
            {
                DestroyObject(m_unitObj);
            }

            // The model is created under m_parent on m_parent's layer.
            m_unitObj = GameGUIUtility.DisplayPrefab(m_parent.transform, m_displayunit, (BH6Constants.GameLayer)m_parent.gameObject.layer);
        }

        // The sound plays even when m_parent is null and no model is spawned.
        EvbeDor.Service.Get<SoundService>().Play("SFX_Robot_Appear_Gatcha");
    }

    void UpdateStatUI()
    {
        for (int i = 0; i < baseStats.Length; ++i)
        {
            // Unlike DisplayData, this maps bonusStats[i] to label i + 2, so the four entries land
            // on labels 2-5. The colour is green when bonusPercent[i] is above zero.
            m_statsDisplay[i + 2].text = bonusStats[i].ToString();
            m_statsDisplay[i + 2].color = (bonusPercent[i] > 0) ? Color.green : Color.white;

            // A "Bonus" child of the label's parent, if it has a UILabel, shows the percent: 15
            // becomes "(+15%)".
            Transform child = m_statsDisplay[i + 2].gameObject.transform.parent.Find("Bonus");
            if (child)
            {
                UILabel label = child.GetComponent<UILabel>();
                if (label) label.text = string.Format("(+{0}%)", bonusPercent[i]);
            }

        }
    }


    #region UIFunctions
    /// <summary>
    /// Toggles the lock indicator object, which is separate from the lock sprite set by
    /// DisplayLock.
    /// </summary>
    public void ShowLock(bool bEnable)
    {
        if (m_lock_object != null)
        {
            m_lock_object.SetActive(bEnable);
        }
    }
    #endregion

    public enum StatsDisplayType
    {
        HP,
        ATTACK,
        RECOVERY,
        Max
    }

    /// <summary>
    /// Label indices into m_statsDisplay. Index 7 is unnamed, and HP/ATK/REC at 1-3 are filled by
    /// position in DisplayData's loop.
    /// </summary>
    public enum UnitInfo
    {
        LEVEL = 0,
        HP = 1,
        ATK = 2,
        REC = 3,
        COST = 4,
        ID = 5,
        NAME = 6,
        TYPENAME = 8,
    }

    /// <summary>
    /// The values are label indices and are out of declaration order: Name 9, Skill_Level 10,
    /// Description 11, Cooldown 12.
    /// </summary>
    public enum ActiveSkill
    {
        Name = 9,
        Description = 11,
        Cooldown = 12,
        Skill_Level = 10,
    }

    /// <summary>
    /// Label indices in value order: Name 13, SkillLevel 14, Description 15, Value1 16.
    /// </summary>
    public enum LeaderSkill
    {
        Name = 13,
        Description = 15,
        Value1 = 16,
        SkillLevel = 14,
    }

}
