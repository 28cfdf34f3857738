/*
 * Shows a unit's current level and stats next to a preview of them after an XP gain. Init records
 * the current values and DisplayData writes them. While enabled, the component listens to
 * UnitMaterialList.FUSE_POTENTIAL, whose handler UpdateNewStats computes the post-gain values on a
 * new Unit and overwrites the same labels through DisplayNewData. DisplayDifference then reveals
 * the per-stat gain labels. Init must run first, since the new level text reuses m_maxlvl from it.
 */
using UnityEngine;
using System.Collections.Generic;
 
 public class UnitSoloNewDisplay : MonoBehaviour
 {
    [SerializeField] private UILabel[]                  m_statsDisplay;             //Current Stats Labels
    [SerializeField] private UILabel[]                  m_diffDisplay;              //New Stats Labels

    [SerializeField] private UnitSlider                 m_slider;

    public enum StatsDisplayType
    {
        HP,
        ATTACK,
        RECOVERY,
        Max
    }
    public enum UnitTypes
    {
        LEVEL,
        HP,
        ATK,
        REC,
        MAX,
    }

    // Current Statistics
    int     m_lvl;
    int     m_maxlvl;
    int     m_hp;
    int     m_atk;
    int     m_rec;

    // New Statistics
    int     m_newlvl;
    int     m_newhp;
    int     m_newatk;
    int     m_newrec;

    List<GameObject>                                    m_starList;

    int[] newStats = new int[4];
    
    void OnEnable()
    {
        // Pairing this with the removal in OnDisable keeps a disabled panel from receiving
        // FUSE_POTENTIAL. All gain labels start hidden on each enable.
        UnitMaterialList.FUSE_POTENTIAL += UpdateNewStats;

        for (int i = 0; i < m_diffDisplay.Length; ++i)
        {
            m_diffDisplay[i].gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        UnitMaterialList.FUSE_POTENTIAL -= UpdateNewStats;
    }

    public void Init(Unit unit)
    {
        m_lvl   = unit.GetCurrentLevel();
        m_maxlvl= unit.getMetaUnit().MaxLevel;
        m_atk   = unit.GetTotalAttack();
        m_hp    = unit.GetTotalHP();
        m_rec   = unit.GetTotalRecovery();
    }

    public void SetNewDisplay(Unit unit)
    {
        m_newlvl    = unit.GetCurrentLevel();
        m_newhp     = unit.GetTotalHP();
        m_newatk    = unit.GetTotalAttack();
        m_newrec    = unit.GetTotalRecovery();

        DisplayData();
    }

    public void UpdateNewStats(object[] param)
    {
        // param[0] is the XP amount and param[1] the unit. AddEXP is applied to a new Unit built
        // from it, not to the passed object.
        int exp = (int)param[0];
        Unit unit = new Unit((Unit)param[1]);

        D.Warn("Hello");
        // Called before AddEXP, so the slider preview receives the unit at its pre-gain level
        // together with the amount.
        m_slider.PreviewSlider(unit, exp);
        unit.AddEXP(exp);

        m_newlvl    = unit.GetCurrentLevel();
        m_newatk    = unit.GetTotalAttack();
        m_newhp     = unit.GetTotalHP();
        m_newrec    = unit.GetTotalRecovery();       
      
        DisplayNewData();
    }

    public void DisplayData()
    {
      
        if (m_statsDisplay[(int)UnitTypes.LEVEL])
        {
            m_statsDisplay[(int)UnitTypes.LEVEL].text = string.Format("{0}/{1}", m_lvl, m_maxlvl);
        }

        if (m_statsDisplay[(int)UnitTypes.HP])
        {
            m_statsDisplay[(int)UnitTypes.HP].text = m_hp.ToString();
        }

        if (m_statsDisplay[(int)UnitTypes.ATK])
        {
            m_statsDisplay[(int)UnitTypes.ATK].text = m_atk.ToString();
        }

        if (m_statsDisplay[(int)UnitTypes.REC])
        {
            m_statsDisplay[(int)UnitTypes.REC].text = m_rec.ToString();
        }
    }

    public void DisplayNewData()
    {
        newStats[(int)StatsDisplayType.HP] = m_newhp;
        newStats[(int)StatsDisplayType.ATTACK] = m_newatk;
        newStats[(int)StatsDisplayType.RECOVERY] = m_newrec;

        if (m_statsDisplay[(int)UnitTypes.LEVEL])
        {
            m_statsDisplay[(int)UnitTypes.LEVEL].text = string.Format("{0}/{1}", m_newlvl, m_maxlvl);
        }

        // Labels 1-3 take newStats shifted by one: HP, attack and recovery.
        for (int i = 1; i < (int)UnitTypes.MAX; i++)
        {
            m_statsDisplay[i].text = newStats[i - 1].ToString();
        }
    }

    public void DisplayDifference()
    {
        // The level gain label is revealed only when the current level already equals the max; its
        // text is not set here.
        if (m_lvl == m_maxlvl)
        {
            m_diffDisplay[(int)UnitTypes.LEVEL].gameObject.SetActive(true);
        }

        for (int i = 1; i < (int)UnitTypes.MAX; i++)
        {
            m_diffDisplay[i].gameObject.SetActive(true);
        }
        // Each gain is new minus current: HP 500 before and 620 after gives "(+120)".
        m_diffDisplay[(int)UnitTypes.HP].text = string.Format("(+{0})", (m_newhp - m_hp));
        m_diffDisplay[(int)UnitTypes.ATK].text = string.Format("(+{0})", (m_newatk - m_atk));
        m_diffDisplay[(int)UnitTypes.REC].text = string.Format("(+{0})", (m_newrec - m_rec));
    }
}
