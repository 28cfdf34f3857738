/*
 * Shows the evolving unit inside a camera animation chosen by material count. SetData picks the
 * camera, loads the unit's asset and places its prefab under m_parent. While enabled, it listens
 * for PLAY_EVOLVE_ANIMATION from the V2 animation. That event starts the unit clip, which raises
 * ON_UNIT_END, and the camera clip, which raises ON_END and then closes the topmost popup.
 */
using System.Collections.Generic;
using System.Collections;
using EvbeDor;
using UnityExtensions;
using UnityEngine;


public class UnitEvolveAnimationPanel : MonoBehaviour 
{
    [SerializeField] private Transform          m_parent;
    [SerializeField] private GameObject[]       m_cameras;    
    [SerializeField] private string[]           m_clipname;
    [SerializeField] private Animation          m_unitanim;
    static public GalnovoAction                    ON_END;
    static public GalnovoAction                    ON_UNIT_END;

    private Unit                m_displayUnit;        
    private GameObject          m_obj;
    private int                 m_index;
    private Task                m_UnitTask;

    private void OnEnable()
    {
        UnitEvolveAnimation_V2.PLAY_EVOLVE_ANIMATION += PlayAnimation;
    }

    private void OnDisable()
    {
        UnitEvolveAnimation_V2.PLAY_EVOLVE_ANIMATION -= PlayAnimation;
    }

    public void SetData(uint unit_id, int materialNumber)
    {
        m_displayUnit = new Unit(unit_id);
        // The material count is offset by 2, so 2 materials use index 0 and 4 use index 2; the
        // same index later picks the unit clip name.
        m_index = materialNumber - 2;
        m_cameras[m_index].SetActive(true);
        this.StartTask(LoadPrefab());
    }

    private void PlayAnimation(params object[] Data)
    {
        // m_UnitTask is never reset, so the unit clip starts at most once per component, while the
        // camera clip plays on every event.
        if(m_unitanim != null && m_UnitTask == null)
            m_UnitTask = this.StartTask(PlayUnitAnimation()); 
        this.StartTask(PlayAnimation());
    }
       
    private IEnumerator PlayUnitAnimation()
    {
        yield return m_unitanim.PlayAnimationToEnd(m_clipname[m_index], true, this);
        if(ON_UNIT_END != null)    ON_UNIT_END.InvokeEvent();
    }
    
    private IEnumerator PlayAnimation()
    {
        Animation anim = m_cameras[m_index].GetComponent<Animation>();
        // The camera plays its own default clip, not a name from m_clipname.
        yield return anim.PlayAnimationToEnd(anim.clip.name, true, this);
        if(ON_END != null)  ON_END.InvokeEvent();
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
    }
    
    private IEnumerator LoadPrefab()
    {
        // Waits for the asset load and prefab display to finish.
        yield return this.StartTask(_DisplayData()).UntilDone;
    }

    private IEnumerator _DisplayData()
    {
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();
        yield return this.StartTask(unit_loader.loadSingleUnitFlow(m_displayUnit.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.NB)).UntilDone;
        if(m_parent != null)
        {
            // The prefab is shown on the same game layer as m_parent.
            m_obj = GameGUIUtility.DisplayPrefab(m_parent.transform, m_displayUnit, (BH6Constants.GameLayer)(m_parent.gameObject.layer));
        }
    }     
}
