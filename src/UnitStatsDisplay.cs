/*
 * Holds one unit's display values, set either field by field or read from a Unit through SetData,
 * and writes them into eight labels indexed by DisplayStats when DisplayData is called.
 * DisplayData also builds a Unit from the stored id alone to fetch the thumbnail. When
 * m_displayPrefab is set, it starts _DisplayData, which waits for the unit's asset bundle and
 * spawns its model under m_parent. SetData must come before DisplayData, since nothing else fills
 * the fields. OnDisable destroys the spawned model and every child of m_parent.
 */
using UnityEngine;
using System.Collections;

using UnityExtensions;
 
 public class UnitStatsDisplay : MonoBehaviour
 {
    
    [SerializeField] private UILabel[]  m_statsDisplay;         //0 = lvl / 1 = hp / 2 = atk / 3 = rec / 4 = cost / 5 = id / 6 = name / 7 = type
    [SerializeField] private UISprite   m_logo;                 //Element Symbol
    [SerializeField] private UISprite   m_lock;                 //Lock
    [SerializeField] private UITexture  m_thumbnail;			//Icon
    [SerializeField] private GameObject m_parent;               //Drag the parent object in order to display the unit
    [SerializeField] private bool       m_displayPrefab = true;
    
    private enum DisplayStats
    {
        LVL = 0,
        HP = 1,
        ATK = 2,
        REC = 3,
        COST = 4,
        ID = 5,
        NAME = 6,
        TYPE = 7,
    }

    int     m_lvl;
    int     m_maxlvl;
    int     m_hp;
    int     m_atk;
    int     m_rec;
    int     m_cost;
    uint    m_ID;
    /// <summary>
    /// m_name and m_type hold text keys, which DisplayData passes through Text.Get rather than
    /// showing directly.
    /// </summary>
    string  m_name;
    string  m_type;

    GameObject  m_unitobj;

 
     void OnEnable()
     {

     }
 
     void OnDisable()
    {
        if (m_unitobj != null)
        {
            DestroyObject(m_unitobj);
        }

        if (m_parent != null && m_parent.transform.childCount > 0)
        {
            // Destruction is deferred to the end of the frame, so destroying children while
            // iterating m_parent's transform visits all of them.
            foreach (Transform child in m_parent.transform)
            {
                DestroyObject(child.gameObject);
            }
        }
    }

    public void SetData(int level, int maxlevel, int hp, int attack, int rec, int cost, uint ID, string name, string type)
    {
        m_lvl       = level;
        m_maxlvl    = maxlevel;
        m_hp        = hp;
        m_atk       = attack;
        m_rec       = rec;
        m_cost      = cost;
        m_ID        = ID;
        m_name      = name;
        m_type      = type;
    }

    public void SetData(Unit unit)
    {
        m_lvl       = unit.GetCurrentLevel();
        m_maxlvl    = unit.getMetaUnit().MaxLevel;
        m_hp        = unit.GetTotalHP();
        m_atk       = unit.GetTotalAttack();
        m_rec       = unit.GetTotalRecovery();
        m_cost      = unit.getMetaUnit().Cost;
        m_ID        = unit.unit_id;
        m_name      = unit.getMetaUnit().UnitName;
        m_type      = unit.GetMetaClassType().Name;
    }

    public void DisplayData()
    {

        // These tests rely on UnityEngine.Object's bool conversion, so null label slots are
        // skipped.
        if (m_statsDisplay[(int)DisplayStats.LVL])
        {
            m_statsDisplay[(int)DisplayStats.LVL].text = string.Format("{0}/{1}", m_lvl, m_maxlvl);
        }

        if (m_statsDisplay[(int)DisplayStats.HP])
        {
            m_statsDisplay[(int)DisplayStats.HP].text = m_hp.ToString();
        }

        if (m_statsDisplay[(int)DisplayStats.ATK])
        {
            m_statsDisplay[(int)DisplayStats.ATK].text = m_atk.ToString();
        }

        if (m_statsDisplay[(int)DisplayStats.REC])
        {
            m_statsDisplay[(int)DisplayStats.REC].text = m_rec.ToString();
        }

        if (m_statsDisplay[(int)DisplayStats.NAME])
        {
            m_statsDisplay[(int)DisplayStats.NAME].text = Text.Get(m_name);
        }

        if (m_statsDisplay[(int)DisplayStats.ID])
        {
            m_statsDisplay[(int)DisplayStats.ID].text = string.Format("#{0}", m_ID);
        }

        if (m_statsDisplay[(int)DisplayStats.COST])
        {
            m_statsDisplay[(int)DisplayStats.COST].text = m_cost.ToString();
        }

        if (m_statsDisplay[(int)DisplayStats.TYPE])
        {
            m_statsDisplay[(int)DisplayStats.TYPE].text = Text.Get(m_type);
        }

        if (m_thumbnail != null)
        {
            // Only the id is stored, so a Unit is constructed from it to obtain the thumbnail
            // texture.
            Unit unit = new Unit(m_ID);
            m_thumbnail.SetTexture(unit.GetIconThumbnailTexture());
        }

        if (m_displayPrefab)
        {
            this.StartTask(_DisplayData());
        }
    }

    IEnumerator _DisplayData()
    {
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();

        // Holds the coroutine until the NB asset load for m_ID finishes, before the model is
        // created.
        yield return this.StartTask(unit_loader.loadSingleUnitFlow(m_ID, 
                                                                   UnitBundleLoader.UNIT_ASSET_TYPE.NB)).UntilDone;
        if (m_parent != null)
        {
            // Removes the model from an earlier DisplayData call so only one stays under m_parent.
            if (m_unitobj != null)
            {
                DestroyObject(m_unitobj);
            }
            m_unitobj = GameGUIUtility.DisplayPrefab(m_parent.transform, m_ID, (BH6Constants.GameLayer)m_parent.gameObject.layer);
        }

        // Plays whether or not a model was spawned.
        EvbeDor.Service.Get<SoundService>().Play("SFX_Robot_Appear_Gatcha");
    }
}
