/*
 * Fills one loot row of the level info list with either an evolution material or a unit. Awake
 * hides all seven rarity stars, and SetUnitData then reveals as many as the unit's rarity tier.
 * The stored unit is what the level info handler reads back on a hold press.
 */
using UnityEngine;
using UnityExtensions;

public class LevelInfoNode : MonoBehaviour
{
    #region SERIALIZED VARS
    [SerializeField]
    private UILabel m_name;
    [SerializeField]
    private UITexture m_frame;
    [SerializeField]
    private UITexture m_portrait;

    [SerializeField]
    private UISprite m_star1;
    [SerializeField]
    private UISprite m_star2;
    [SerializeField]
    private UISprite m_star3;
    [SerializeField]
    private UISprite m_star4;
    [SerializeField]
    private UISprite m_star5;
    [SerializeField]
    private UISprite m_star6;
    [SerializeField]
    private UISprite m_star7;
    #endregion

    #region CACHED VARS
    private MEvolutionMaterial m_mat;
    private MUnit m_unit;
    #endregion

    #region AWAKE
    /// <summary>
    /// All stars start transparent, so only rows filled through SetUnitData ever show rarity.
    /// </summary>
    void Awake()
    {
        m_star1.alpha = 0;
        m_star2.alpha = 0;
        m_star3.alpha = 0;
        m_star4.alpha = 0;
        m_star5.alpha = 0;
        m_star6.alpha = 0;
        m_star7.alpha = 0;
    }
    #endregion
    
    #region SET DATA
    /// <summary>
    /// Material rows set only the name and portrait. Frame and stars stay as they were, and m_unit
    /// stays unset, so GetUnitData returns nothing for them.
    /// </summary>
    public void SetMatData(MEvolutionMaterial mat)
    {
        m_name.SetLocalizedText(mat.MaterialName);
        m_portrait.mainTexture = mat.GetMaterialTexture();
        m_mat = mat;
    }

    public void SetUnitData(MUnit unit)
    {
        m_unit = unit;
        m_name.SetLocalizedText(unit.UnitName);
        m_portrait.mainTexture = unit.GetIconThumbnailTexture();
        m_frame.mainTexture = unit.GetSmallFrameTexture();
        SetRarity(unit.RarityTier);
    }

    public MUnit GetUnitData()
    {
        return m_unit;
    }
    #endregion

    #region PRIVATE SET RARITY
    /// <summary>
    /// Reveals the first `rarity` stars, e.g. 3 shows stars one to three. Zero or negative shows
    /// none, and anything above seven shows all seven.
    /// </summary>
    private void SetRarity(int rarity)
    {
        if (rarity > 0)
        {
            m_star1.alpha = 1;
        }

        if (rarity > 1)
        {
            m_star2.alpha = 1;
        }

        if (rarity > 2)
        {
            m_star3.alpha = 1;
        }

        if (rarity > 3)
        {
            m_star4.alpha = 1;
        }

        if (rarity > 4)
        {
            m_star5.alpha = 1;
        }
        
        if (rarity > 5)
        {
            m_star6.alpha = 1;
        }
        
        if (rarity > 6)
        {
            m_star7.alpha = 1;
        }
    }
    #endregion
}
