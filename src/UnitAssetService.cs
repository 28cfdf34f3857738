using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityExtensions;
using EvbeDor;


public class UnitAssetService : EvbeDor.CSingleton 
{
    protected UnitAssetCollection m_unitAssets;
    [SerializeField] protected int m_parallelLoadingCnt = 10;

    public UnitAssetService()
    {
    }

    void Awake()
    {
        init();
    }

    public void init(){
        m_unitAssets = new UnitAssetCollection();
    }

    public UnityEngine.Object getAsset(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB){
        UnityEngine.Object ret = null;
        if (m_unitAssets != null) {
            ret = m_unitAssets.getAsset (unitID, assetType);
        }
        return ret;
    }

    public List<uint> getAssetKeys()
    {
        List<uint> ret = new List<uint>(); ;

        if (m_unitAssets != null) {
            ret = m_unitAssets.getAssetKeys();
        } 

        return ret;
    }

    public bool isUnitLoaded(uint unitID, UnitBundleLoader.UNIT_ASSET_TYPE assetType)
    {
        return ( m_unitAssets != null && m_unitAssets.doesExist (unitID, assetType));
    }

    public bool isUnitLoaded(uint unitID)
    {
        return ( m_unitAssets != null && m_unitAssets.doesExist (unitID));
    }

    public bool isNotLoaded()
    {
        return (m_unitAssets == null || m_unitAssets.getAssetCnt() == 0);
    }

    public void Clear()
    {
        if (m_unitAssets != null) {
            m_unitAssets.clear();
        }
    }

    public void Clear(uint unitId, UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.ALL)
    {
        m_unitAssets.remove (unitId, assetType);
    }

    /// <summary>
    /// Used to a list of loadFlow type of IEnumerator for Multiple units without parallel execution
    /// </summary>
    /// <returns>The load task.</returns>
    /// <param name="unitList">Unit list.</param>
    /// <param name="assetType">Asset type.</param>
    /// <param name="overWrite">If set to <c>true</c> over write.</param>
    /// <param name="isAsync">If set to <c>true</c> is async.</param>
    public List<Task> generateListLoadTask(List<uint> unitList,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        if (m_unitAssets == null) {
            m_unitAssets = new UnitAssetCollection();    
        }

        List<Task> tasks = new List<Task> ();
        foreach (uint unitId in unitList) {
            tasks.Add (new Task (this, loadSingleUnitFlow (unitId, assetType, overWrite, isAsync)));
        }

        return tasks;
    }

    public Task generateSingleFlow(uint unitId,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        return new Task (this, loadSingleUnitFlow (unitId, assetType, overWrite, isAsync));
    }

    public IEnumerator loadMultipleUnits(List<uint> unitList,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        foreach (uint unitId in unitList) {
            yield return StartCoroutine (loadSingleUnitFlow (unitId, assetType, overWrite, isAsync));
        }

        yield return null;
    }

    public IEnumerator loadSingleUnitFlow(uint munitId,
        UnitBundleLoader.UNIT_ASSET_TYPE assetType = UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB,
        bool overWrite = false,
        bool isAsync = false)
    {
        UnitBundleLoader loader = new UnitBundleLoader (this, m_unitAssets);

        if (!m_unitAssets.doesExist(munitId, assetType))
        {
            yield return this.StartTask(loader.loadUnitResource (munitId, (int)assetType, overWrite, isAsync)).UntilDone;
        }
        yield return null;
    }
}
