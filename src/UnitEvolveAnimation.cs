/*
 * Plays an evolve sequence for the listed materials and then performs the evolution. Init fills
 * each material display, spawns a small glow at every used slot and hides the unused slots. It
 * then chains coroutines: FadeOutAll waits for all slot fades, MoveAllUnits waits for every glow
 * to reach the target, and Evolve deducts the coins. LoadUnit then evolves the unit, loads its
 * prefab if needed, shows the detail display, switches layers and raises ON_EVOLVE_SUCCESS. The
 * spawned glows are destroyed when the component is disabled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using EvbeDor.Analytics;

public class UnitEvolveAnimation : MonoBehaviour
{
    [SerializeField] private float                              m_fadeouttime;
    [SerializeField] private float                              m_movetime;                     //Time it takes to move it to the target
    [SerializeField] private GameObject                         m_smallglow;
    [SerializeField] private GameObject                         m_bigglow;
    [SerializeField] private Transform                          m_target;
    [SerializeField] private UnitEvolutionMaterialList          m_evomatList;                   //Our list of material
    [SerializeField] private GameObject[]                       m_slots;
    [SerializeField] private UnitEvolveMaterial[]               m_evolvemat;
    [SerializeField] private GameObject                         m_nextlayer;

    public static GalnovoAction                                    ON_EVOLVE_SUCCESS;
    #region privates
    /// <summary>
    /// Holds the ChangeAlpha of each used slot in material order, so FadeOutAll can fade entry i
    /// for material i.
    /// </summary>
    private List<ChangeAlpha>                                   m_alphalist = new List<ChangeAlpha>();
    /// <summary>
    /// Shared by both waiting coroutines; each one clears it before adding its own tasks.
    /// </summary>
    private List<Task>                                          m_tasklist = new List<Task>();
    /// <summary>
    /// The glow clones spawned by Init, indexed like the materials, so MoveAllUnits moves
    /// m_objlist[i] for material i.
    /// </summary>
    private List<GameObject>                                    m_objlist = new List<GameObject>();
    #endregion

    private void OnEnable()
    {
    }
    
    private void OnDisable()
    {
        // Destroying and clearing the glows lets the next Init start from an empty list.
        foreach(GameObject obj in m_objlist)
        {
            GameObject.DestroyObject(obj);
        }
        m_objlist.Clear();
    }
    #region Methods
    public void Init()
    {
        D.Warn("************INITIALIZING ANIMATION******************", false);
        // Without a material list, no displays are filled and no animation starts.
        if(m_evomatList == null)
            return;

        D.Warn("************INITIALIZING ANIMATION******************", false);
	    // n is declared outside the loop so that after it, n holds the number of filled slots,
	    // which the slot-hiding loop uses.
	    int n = 0;
        for(; n < m_evomatList.EvolveMaterialList.Count; ++n)
        {
            m_evolvemat[n].SetMaterialData(m_evomatList.EvolveMaterialList[n].m_evm, m_evomatList.EvolveMaterialList[n].m_value);
            GameObject obj = GameObject.Instantiate (m_smallglow, m_smallglow.transform.position, m_smallglow.transform.rotation) as GameObject;
            obj.transform.parent = this.transform;
            // The glow takes the slot's x and y, but z is forced to 0.
            obj.transform.position = new Vector3(m_slots[n].transform.position.x, m_slots[n].transform.position.y, 0);
            obj.transform.localScale = Vector3.one;
            m_objlist.Add(obj);
            m_alphalist.Add(m_slots[n].GetComponent<ChangeAlpha>());
        }

        // Displays past the material count are cleared with null data; with 3 materials and 5
        // displays, indices 3 and 4 are cleared.
        for(int i = m_evomatList.EvolveMaterialList.Count; i < m_evolvemat.Length; ++i)
        {
            m_evolvemat [i].SetMaterialData (null, 0);
        }

        // Hides slots from n up to the fixed bound 5; with 2 materials, slots 2, 3 and 4 are
        // hidden.
        for(int i=n; i<5; ++i)
        {
            m_slots[i].SetActive(false);
        }

        this.StartTask(FadeOutAll());
    }

    private IEnumerator FadeOutAll()
    {
        bool done;
        m_tasklist.Clear();
        for(int i = 0; i < m_evomatList.EvolveMaterialList.Count; i++) {
            // All fades start together, each over m_fadeouttime.
            m_tasklist.Add(this.StartTask(GameGUIUtility.FadeOut(m_fadeouttime, m_alphalist[i])));
        }
        // Polls at the end of each frame until no task is Running. The body runs at least once, so
        // there is always a one-frame wait even with no tasks.
        do {
            done = true;
            foreach(var task in m_tasklist) {
                if(task.Running) {
                    done = false;
                }
            }
            yield return new WaitForEndOfFrame();
        } while(!done);

        this.StartTask(MoveAllUnits());
    }

    //Move all the gameObjects to the target
    private IEnumerator MoveAllUnits()
    {
        bool done;
        m_tasklist.Clear();
        for(int i = 0; i < m_evomatList.EvolveMaterialList.Count; ++i)
        {
            // Every glow moves at the same time toward the same target position over m_movetime.
            m_tasklist.Add(this.StartTask(MoveToTarget(m_objlist[i].transform, m_target.transform.position, m_movetime)));
        }
        do {
            done = true;
            foreach(var task in m_tasklist) {
                if(task.Running) {
                    done = false;
                }
            }
            yield return new WaitForEndOfFrame();
        } while(!done);

        // Coins are only deducted after every glow has arrived.
        Evolve();
    }

    //Change the unitslot position by a certain time
    private IEnumerator MoveToTarget(Transform trans, Vector3 endpos, float timeinterval)
    {
        float startTime = Time.time;
        float TimeElapsed = 0f;
        Vector3 startpos = trans.position;
        // t is elapsed over interval; with 0.5 s and 0.25 s elapsed, the glow sits halfway.
        // Vector3.Lerp clamps t, and the line after the loop snaps to endpos. An interval of 0
        // skips the loop and jumps straight there.
        while (TimeElapsed < timeinterval) {
            TimeElapsed = Time.time - startTime;
            float t = TimeElapsed / timeinterval;
            trans.position = Vector3.Lerp(startpos, endpos, t);
            yield return new WaitForEndOfFrame();
        }   
        trans.position = endpos;
    }

    private IEnumerator HoldTimer(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    private IEnumerator LoadUnit()
    {
        Unit myunit = UnitSoloDisplay.unitdata;
        // The unit data is evolved first, so the load check below uses the unit's id after
        // EvolveUnit has run.
        myunit.EvolveUnit();
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();
        if(!unit_loader.isUnitLoaded(myunit.unit_id))
        {
            // Waits until the prefab has loaded before opening the detail display.
            yield return this.StartTask(unit_loader.loadSingleUnitFlow(myunit.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB)).UntilDone;
        }

        GameUtility.LaunchUnitDetailDisplay(UnitSoloDisplay.unitdata);
        // HoldTimer is started but not awaited, so the following lines run without the one-second
        // pause.
        StartCoroutine (HoldTimer (1.0f));
        if(m_nextlayer != null)
        {
            // When a next layer is set, it is shown and this object is hidden, which runs
            // OnDisable and destroys the glows.
            m_nextlayer.SetActive(true);
            this.gameObject.SetActive(false);
        }
        if(ON_EVOLVE_SUCCESS != null)   ON_EVOLVE_SUCCESS.InvokeEvent();
        //Forward the tutorial
        EvbeDor.Service.Get<TutorialService>().ForwardProgress();
    }

    //Reduce Gold from the player
    private void Evolve()
    {
        // Cost is cast to uint for the deduction; the player is then marked dirty and the same
        // cost is reported to analytics.
        GameUtility.GetGamePlayer().DeductCoins((uint)m_evomatList.Cost);
        GameUtility.GetGamePlayer().IsDirty = true;
        AnalyticsManager.trackResourceSpending(TrackingConstants.SPEND_EVENT.EVOLVE_UNIT, TrackingConstants.RESOURCE_TYPE.GOLD, m_evomatList.Cost, "evolve", 1);
        EvbeDor.Service.Get<HUDService>().RefreshHUD();

        this.StartTask(LoadUnit());
    }
    #endregion
}
