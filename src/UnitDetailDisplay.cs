/*
 * Loads a unit's assets and places its model under a camera object for a detail view.
 * DisplayPrefab sets IsLoading and starts _LoadPrefabFlow. That flow waits for the asset load,
 * replaces the previous model, then either plays the drop-in or hides the model depending on
 * ShowPrefab, and clears IsLoading. A hidden model can later be shown and dropped in by
 * displayPrefabFlow. _DisplayPrefab is a second path that fades the model through a ChangeAlpha
 * component instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using UnityExtensions;

public class UnitDetailDisplay : MonoBehaviour {

    [SerializeField] private GameObject m_camera;
    [SerializeField] private GameObject[] m_dropInEffects;

    /// <summary>
    /// Model currently on display; each load flow destroys it before creating the next.
    /// </summary>
    private GameObject m_unitObj;
    private Unit m_unitData;

    [SerializeField] private float m_dropHeight = 10.0f;
    [SerializeField] private float m_dropTime = 0.5f;

    /// <summary>
    /// When false, a loaded model is hidden or made transparent instead of dropped in.
    /// </summary>
    public bool m_display = false;
    private bool m_loading = false;

    public Unit UnitData
    {
        get { return m_unitData; }
        set { m_unitData = value; }
    }

    public bool ShowPrefab
    {
        get { return m_display; }
        set { m_display = value; }
    }

    public bool IsLoading
    {
        get { return m_loading; }
    }

	void OnEnable () {
	}

    void OnDisable()
    {
    }

    public IEnumerator _DisplayPrefab()
    {
        UnitAssetService unit_loader = Service.Get<UnitAssetService>();
        // Waits until the unit's assets are loaded before building the model.
        yield return Service.Get<UnitAssetService>().StartTask(unit_loader.loadSingleUnitFlow(m_unitData.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.ALL, false, false)).UntilDone;
       
        // Destroy the old unit
        if (m_unitObj != null)
            DestroyObject(m_unitObj);

        // Add the new unit
        m_unitObj = GameGUIUtility.DisplayPrefab(m_camera.transform, m_unitData, (BH6Constants.GameLayer)m_camera.layer, false);

        // Alpha 1 shows the model fully and 0 leaves it invisible, based on ShowPrefab when the
        // load finishes.
        ChangeAlpha AnimeAlpha = m_unitObj.AddComponent<ChangeAlpha>();
        if (ShowPrefab)
        {
            AnimeAlpha.m_alpha = 1.0f;
        }
        else
        {
            AnimeAlpha.m_alpha = 0.0f;
        }
        m_loading = false;

    }

    public IEnumerator _LoadPrefabFlow()
    {
        UnitAssetService unit_loader = Service.Get<UnitAssetService>();
        yield return Service.Get<UnitAssetService>().StartTask(unit_loader.loadSingleUnitFlow(m_unitData.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.ALL, false, false)).UntilDone;
       
        // Destroy the old unit
        if( m_unitObj != null )
            DestroyObject(m_unitObj);

        // Add the new unit
        m_unitObj = GameGUIUtility.DisplayPrefab(m_camera.transform, m_unitData, (BH6Constants.GameLayer)m_camera.layer, false);

        // ShowPrefab is read after loading completes, so changing it during the load still affects
        // the outcome.
        if (ShowPrefab)
        {
            yield return Service.Get<UnitAssetService>().StartTask(_UnitDropFlow(m_unitObj, m_unitData)).UntilDone;
        }
        else
        {
            m_unitObj.SetActive(false);
        }
        m_loading = false;
    }

    private IEnumerator _UnitDropFlow(GameObject unit, Unit unitData)
    {
        if (unit == null || unitData == null || unitData.getMetaUnit() == null)
        {
            D.Warn("[WARINIG]UnitDetialDisplay->_UnitDropFlow: input can't be null " + unit + " " + unitData);
            yield break;
        }
        // With int bounds the maximum is excluded, so this picks 1 to 4 and plays one of four
        // spawn sounds.
        int random = UnityEngine.Random.Range(1, 5);
        string soundName = string.Format("SFX_ENEMY_SPAWN_{0}", random.ToString());
        Service.Get<SoundService>().Play(soundName);

        // Raises the model by m_dropHeight, then tweens it down by the same amount so it ends at
        // its placed position.
        unit.transform.position += new Vector3(0.0f, m_dropHeight, 0.0f);
        MUnit metaUnit = unitData.getMetaUnit();
        iTween.MoveBy(unit, iTween.Hash("amount", new Vector3(0.0f, -m_dropHeight, 0.0f), "easetype", iTween.EaseType.easeInSine, "time", m_dropTime));
        float time = 0.0f;
        // Waits out the tween's duration by summing frame time, so the effect spawns after
        // landing.
        while (time < m_dropTime)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (metaUnit != null)
        {
            // UnitSize is 1-based: size 1 uses effect slot 0. Sizes beyond the array or empty
            // slots get no effect.
            int size = metaUnit.UnitSize - 1;
            if (size < m_dropInEffects.Length && m_dropInEffects[size])
            {
                GameObject dropEffect = Instantiate(m_dropInEffects[size]) as GameObject;
                dropEffect.transform.parent = unit.transform;
                dropEffect.transform.localScale = Vector3.one;
                dropEffect.transform.localPosition = Vector3.zero;
                // The effect sits at the model's origin and takes its layer so the same camera
                // renders it.
                GameUtility.changeLayerRecursively(dropEffect.transform, unit.layer);
            }
        }
     }

    public IEnumerator displayPrefabFlow()
    {
        // Needs m_unitObj to exist, i.e. a load flow has already finished.
        this.m_unitObj.SetActive(true);
        yield return Service.Get<UnitAssetService>().StartTask(_UnitDropFlow(m_unitObj, m_unitData)).UntilDone;
    }

    public void DisplayPrefab()
    {
        // Without a camera or unit data nothing happens and IsLoading keeps its previous value.
        if (m_camera == null || m_unitData == null)
            return;
        if (m_unitObj != null)
		{
            Destroy(m_unitObj);
		}

        Service.Get<UnitAssetService>().StartTask(_LoadPrefabFlow());
        m_loading = true;

    }
}
