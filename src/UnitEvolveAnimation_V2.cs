/*
 * Runs the material-to-unit evolve animation that UnitEvolve starts through Init. When enabled, it
 * subscribes to material and panel events, asks PopupService to show the evolve animation, hides
 * the bottom HUD and starts space music. Init spawns one material object per material in a layout
 * chosen by count, and DelayedLaunchSequence gives each its data at fixed intervals. When every
 * object reports ON_READY, the moves start from the outside in. ON_MOVE_END scales the robot, the
 * first ON_ANIMATION_END raises PLAY_EVOLVE_ANIMATION for the panel, ON_UNIT_END drops the unit
 * in, and ON_END enables the collider. OnDisable undoes the subscriptions, HUD and music.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using EvbeDor.Analytics;

public class UnitEvolveAnimation_V2 : MonoBehaviour
{
    #region Attributes
    [SerializeField] private Transform[]            m_slots;
    [SerializeField] private GameObject             m_templateObj;
    [SerializeField] private GameObject             m_landingFx;
    [SerializeField] private Animation              m_animation;
    [SerializeField] private Animation              m_panelAnimation;
    [SerializeField] private Animation              m_speedlines;
    [SerializeField] private BoxCollider            m_collider;
    [SerializeField] private GameObject             m_evolvelayer;
    [SerializeField] private GameObject             m_nextlayer;
    [SerializeField] private GameObject             m_overallLayer;
    [SerializeField] private float                  m_timeinterval = .1f;
    [SerializeField] private float                  m_holdbeforemove;
    [SerializeField] private UnitEvolutionMaterialList  m_evomatList;
    
    //privates
    private List<GameObject>                        m_animatedObj;
    private bool                                    m_ready;
    /// <summary>
    /// Counts ON_READY events since the last Init.
    /// </summary>
    private int                                     m_count;
    private int                                     m_index;
    private Task                                    m_AnimationTask;
    /// <summary>
    /// Keeps PLAY_EVOLVE_ANIMATION to one raise per enable, even though ON_ANIMATION_END can arrive
    /// from each material.
    /// </summary>
    private bool                                    m_playEvolve;
    /// <summary>
    /// Set once OnClick has forwarded the evolve tutorial step, so only the first click during that
    /// step is used up by the tutorial.
    /// </summary>
    private bool                                    m_ended;
    #endregion

    //public
    public static GalnovoAction                        ON_ANIMATION_COMPLETED;
    public static GalnovoAction                        PLAY_EVOLVE_ANIMATION;
    public static GalnovoAction                        ON_BACK;

    #region Monobehaviours

    private void OnEnable()
    {
        UnitEvolveMatAnim.ON_READY                          += AddFinishCounter;
        UnitEvolveMatAnim.ON_MOVE_END                       += PlayRobotAnimation;
        UnitEvolveMatAnim.ON_ANIMATION_END                  += PlayEffects;
        UnitEvolveAnimationPanel.ON_END                     += ActivateCollider;
        UnitEvolveAnimationPanel.ON_UNIT_END                += PlayUnitDropIn;
        EvbeDor.Service.Get<PopupService>().ShowEvoloveAnimation(UnitSoloDisplay.unitdata.getMetaUnit().NextEvolve, m_evomatList.EvolveMaterialList.Count);
        // Reset on each enable so that a new run can trigger the panel again.
        m_playEvolve = false;
        GameUtility.OpenHUD(false, HUDService.HUDType.Bottom);
        EvbeDor.Service.Get<SoundService>().Play("SFX_Background_Space", SoundOpt.IsBGM);
        if(m_landingFx != null)
            m_landingFx.SetActive(false);
    }
    
	private void OnDisable()
    {
        UnitEvolveMatAnim.ON_READY                          -= AddFinishCounter;
        UnitEvolveMatAnim.ON_MOVE_END                       -= PlayRobotAnimation;
        UnitEvolveMatAnim.ON_ANIMATION_END                  -= PlayEffects;
        UnitEvolveAnimationPanel.ON_END                     -= ActivateCollider;
        UnitEvolveAnimationPanel.ON_UNIT_END                -= PlayUnitDropIn;
        GameUtility.OpenHUD(true, HUDService.HUDType.Bottom);
        // The collider is turned off so that the next run starts unclickable until the panel
        // raises ON_END again.
        if(m_collider != null)
            m_collider.enabled = false;
        // The title music restarts with a crossfade only if it is not already playing.
        if(!EvbeDor.Service.Get<SoundService>().isMusicPlaying("BGM_TITLE"))
            EvbeDor.Service.Get<SoundService>().Play("BGM_TITLE", SoundOpt.IsBGM | SoundOpt.CrossFade, string.Empty, true, 1f, 1f, 128, 0f, true);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Readies to quit.
    /// </summary>
    /// <param name="data">Data.</param>
    private void ReadyToQuit(params object[] data)
    {
        m_ready = true;
    }

    private void PlayUnitDropIn(params object[] data)
    {
        EvbeDor.Service.Get<SoundService>().Play("SFX_CARD_LEVELUP_ANIM");
        if(m_landingFx != null)
            m_landingFx.SetActive(true);
        this.StartTask(PlayEvolveDropIn());
    }

    private void ActivateCollider(params object[] data)
    {
        D.Warn("**********ACTIVATING COLLIDER**************", false);
        // The collider stays disabled until the panel's camera animation has ended.
        if(m_collider != null)
            m_collider.enabled = true;
    }

    //* Add counter to the material needed
    private void AddFinishCounter(params object[] data)
    {
        ++m_count;
        // Moves start only when every material has reported ready; 3 materials need 3 ON_READY
        // events. The check is equality, so extra events do not start it again.
        if(m_count == m_evomatList.EvolveMaterialList.Count)
        {
            this.StartTask(PlayMoveAnimation());
        }
    }

    private void PlayEffects(params object[] data)
    {
        if(!m_playEvolve)
        {
            if(PLAY_EVOLVE_ANIMATION != null)   PLAY_EVOLVE_ANIMATION.InvokeEvent();
            m_playEvolve = true;
        }
    }

    //* Play the animation when the material disappears when it is on top of the unit
    private IEnumerator PlayEvolveDropIn()
    {
        yield return m_animation.PlayAnimationToEnd("evolve_dropin", true, this);
        EvbeDor.Service.Get<SoundService>().Play("SFX_Land_OnTheGround");
    }

    //* Play the materials moving animation
    private IEnumerator PlayMoveAnimation()
    {
        List<UnitEvolutionMaterialList.EvolveMaterial> materialList = m_evomatList.EvolveMaterialList;
        List<GameObject> objectList = new List<GameObject>();
        // Orders the objects from the outside in: 5 gives 0,4,1,3,2; 4 gives 0,3,1,2; 3 gives
        // 0,2,1. A single object is added here because the loop would not run for it.
        if(m_animatedObj.Count == 1)
            objectList.Add(m_animatedObj[0]);
        for(int i=0, j=m_animatedObj.Count-1; i<j; )
        {
            objectList.Add(m_animatedObj[i]);
            objectList.Add(m_animatedObj[j]);
            ++i;
            --j;
            if(i == j)
            {
                objectList.Add(m_animatedObj[i]);
            }
        }

        for(int i=0 ;i < materialList.Count; ++i)
        {
            // Each launch waits m_holdbeforemove and is awaited before the next, so the moves
            // start one hold apart.
            yield return this.StartTask(LaunchMoveAnimation(objectList[i].GetComponent<UnitEvolveMatAnim>(), m_holdbeforemove)).UntilDone;
        }
    }

    private IEnumerator LaunchMoveAnimation(UnitEvolveMatAnim mat, float delay)
    {
        float startTime = Time.time;
        float timeElapsed = 0f;
        // The wait is measured with Time.time and checked once per frame; a delay of 0 activates
        // at once without yielding.
        while(timeElapsed < delay)
        {
            timeElapsed = Time.time - startTime;
            yield return new WaitForEndOfFrame();
        }
        mat.ActivateMove();
    }

    //* Play the animation of dropping on unit
    private void PlayRobotAnimation(params object[] data)
    {
        if(m_animation != null)
            m_animation.TryPlayClip("robot_scale");
    }

    private GameObject CreateGameObject(Vector3 Position)
    {
        // The clone is parented here, placed at the slot's local position, given unit scale and
        // activated.
        GameObject obj  = (GameObject)Instantiate(m_templateObj);
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Position;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);
        return obj;
    }

    private IEnumerator Launch(UnitEvolveMatAnim mat, MEvolutionMaterial data, uint itemid, float delay)
    {
        float startTime = Time.time;
        float timeElapsed = 0f;
        while(timeElapsed < delay)
        {
            timeElapsed = Time.time - startTime;
            yield return new WaitForEndOfFrame();
        }
        // The material's data is assigned only after the delay, giving the staggered look.
        mat.SetMaterialData(data, itemid);
    }

    /// <summary>
    /// Delayeds the launch sequence.
    /// </summary>
    /// <returns>The launch sequence.</returns>
    private IEnumerator DelayedLaunchSequence()
    {
        var materialList = m_evomatList.EvolveMaterialList;;
        for(int i=0; i < materialList.Count; ++i)
        {
            // Hands out data in m_animatedObj order, one every m_timeinterval; with the 0.1
            // default and 3 materials, the last arrives after about 0.3 s.
            yield return this.StartTask(Launch(m_animatedObj[i].GetComponent<UnitEvolveMatAnim>(), materialList[i].m_evm, materialList[i].m_id, m_timeinterval)).UntilDone;
        }
    }
    #endregion

    public void Init()
    {
        // The counter and object list are reset so AddFinishCounter counts only this run.
        m_count = 0;
        m_animatedObj = new List<GameObject>();
        List<UnitEvolutionMaterialList.EvolveMaterial> materialList = m_evomatList.EvolveMaterialList;
        // The count picks the slots: 1 uses the centre slot 2, 2 use 1 and 3, 3 use 1 to 3, 4 skip
        // the centre, and 5 use all. Counts 2 to 5 also play the matching speedline clip.
        switch(materialList.Count)
        {
            case 1:
                m_animatedObj.Add(CreateGameObject(m_slots[2].localPosition));
                break;
            case 2:
                m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
                m_speedlines.PlayAnimationToEnd("2_FXBG", false, this);
                break;
            case 3:
                m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[2].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
                m_speedlines.PlayAnimationToEnd("3_FXBG", false, this);
                break;
            case 4:
                m_animatedObj.Add(CreateGameObject(m_slots[0].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[4].localPosition));
                m_speedlines.PlayAnimationToEnd("4_FXBG", false, this);
                break;
            case 5:
                m_animatedObj.Add(CreateGameObject(m_slots[0].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[2].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
                m_animatedObj.Add(CreateGameObject(m_slots[4].localPosition));
                m_speedlines.PlayAnimationToEnd("5_FXBG", false, this);
                break;
        }
        m_AnimationTask = this.StartTask(DelayedLaunchSequence());
    }

    private void OnClick()
    {
        TutorialService tut = EvbeDor.Service.Get<TutorialService>();
        // During the evolve tutorial step, the first click only forwards the tutorial and hides
        // its dialogue, then returns without leaving.
        if(tut.CurrentTutorialStep == TutorialService.TUTORIALSTEP.EVOLVE && !m_ended)
        {
            D.Warn("Show Dialogue");
            tut.ForwardProgress();
            tut.HideDialogue(false, false);
            m_ended = true;
            return;
        }

        // With no next evolution, it raises ON_BACK and returns to the overall and evolve layers
        // with the back transition; otherwise it opens the next layer.
        if(UnitSoloDisplay.unitdata.getMetaUnit().NextEvolve == 0)
        {
            if(ON_BACK != null) ON_BACK.InvokeEvent();
            m_overallLayer.SetActive(true);
            m_evolvelayer.SetActive(true);
            if(m_panelAnimation != null)
                m_panelAnimation.TryPlayClip("Transition_Evolve_back");
        }
        else
        {
            m_nextlayer.SetActive(true);
        }
        // This object is hidden in both cases, which runs OnDisable and restores the HUD and
        // music.
        this.gameObject.SetActive(false);
    }

}
