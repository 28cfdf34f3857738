/*
 * Builds the thirty-day login reward strip on top of DynamicList. CreateDailyLoginList must be
 * called first: it loads the reward table keyed by day number as a string. DisplayHeader then
 * shows today's reward, PopulateObjectList builds one CustomObject per day found and has the base
 * class create that many items, and PopulateData pushes each entry into its DailyRewardItem. Claim
 * marks today's item, invokes ON_DAILY_CLOSE and starts a one-second coroutine that closes the top
 * popup.
 */
using EvbeDor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityExtensions;

public class DailyRewardList : DynamicList  
{
    [SerializeField]
    private int m_gap;

    [SerializeField]
    private UITexture m_headTexture;

    [SerializeField]
    private UILabel m_daycount;

    [SerializeField]
    private UILabel m_rewardname;

    protected int m_objcount;
    /// <summary>
    /// 1-based current login day; set by CreateDailyLoginList and used both as a table key and as
    /// an index into the created items.
    /// </summary>
    protected int m_day;

    /// <summary>
    /// Per-day reward entries in day order, rebuilt on each PopulateObjectList call; entry i feeds
    /// created item i.
    /// </summary>
    public List<CustomObject> m_objectList;

    private Dictionary<string, MDailyLoginReward> m_dailyLoginDict;

    /// <summary>
    /// Static so listeners can subscribe before a list exists; Claim invokes it only when it is
    /// set.
    /// </summary>
    public static GalnovoAction ON_DAILY_CLOSE;//delegate  for dailylogin

    public List<GameObject> ItemList { get { return m_createdItems; } }

    /// <summary>
    /// Pairs a reward type code with its resolved meta object, which stays null for currency types.
    /// </summary>
    public struct CustomObject
    {
        public int m_type;
        public object m_obj;
    }

    public void CreateDailyLoginList(int day)
    {
        // The cast assumes the table registered under this name is a MetaTable<MDailyLoginReward>;
        // its keys are day numbers as strings such as "1".
        m_dailyLoginDict = ((MetaTable<MDailyLoginReward>)GameUtility.GetMetaManager().GetMetaTable("daily_login_thirty_day")).data;

        // Order matters: all three steps below read m_dailyLoginDict and m_day.
        m_day = day;
        DisplayHeader();
        PopulateObjectList();
        PopulateData();
    }

    private void DisplayHeader()
    {
        MDailyLoginReward data = null;

        if (m_daycount != null)
        {
            m_daycount.text = string.Format(Text.Get("DL_DAY") + " {0}",m_day.ToString());
        }

        string texture_path = string.Empty;
        Texture texture = null;
        object meta_data = null;

        // A day with no table entry leaves the header texture and the reward name unchanged.
        if (m_dailyLoginDict.TryGetValue(m_day.ToString(), out data))
        {
            switch (data.RewardType)
            {
                case MDailyLoginReward.DailyLoginRewardType.EvolutionMaterial:
                    // For evolution materials and units, RewardAmount holds the meta object ID
                    // rather than a quantity; e.g. an amount of 12 loads thumbnail 12 and looks up
                    // material 12.
                    texture_path = "Textures/EvolveMatThumbnails/" + data.RewardAmount.ToString();
                    texture = Resources.Load<Texture>(texture_path);
                    meta_data = GameUtility.GetMetaManager().GetMetaObject((long)data.RewardAmount, "evo_material_list");
                    if (meta_data != null && m_rewardname != null)
                    {
                        m_rewardname.text = ((MEvolutionMaterial)meta_data).MaterialName;
                    }
                    break;
                // Unit rewards set only the texture; the reward name label keeps its prior text.
                case MDailyLoginReward.DailyLoginRewardType.Unit:
                    meta_data = GameUtility.GetMetaManager().GetMetaObject((long)data.RewardAmount, "unit_stats");
                    if (meta_data != null)
                    {
                        texture = ((MUnit)meta_data).GetIconThumbnailTexture();
                    }
                    break;
                case MDailyLoginReward.DailyLoginRewardType.Diamonds:
                    texture_path = "Textures/Generic/icon_premium";
                    texture = Resources.Load<Texture>(texture_path);
                    if (m_rewardname != null)
                    {
                        m_rewardname.text = string.Format(Text.Get("DL_DIAMOND") + " {0}", data.RewardAmount.ToString());
                    }
                    break;
                case MDailyLoginReward.DailyLoginRewardType.Gold:
                    texture_path = "Textures/Generic/icon_coin";
                    texture = Resources.Load<Texture>(texture_path);
                    if (m_rewardname != null)
                    {
                        m_rewardname.text = string.Format(Text.Get("DL_GOLD") + " {0}", data.RewardAmount.ToString());
                    }
                    break;
                case MDailyLoginReward.DailyLoginRewardType.SocialPoints:
                    texture_path = "Textures/Generic/icon_social";
                    texture = Resources.Load<Texture>(texture_path);
                    if (m_rewardname != null)
                    {
                        m_rewardname.text = string.Format(Text.Get("DL_SOCIAL") + " {0}", data.RewardAmount.ToString());
                    }
                    break;
                case MDailyLoginReward.DailyLoginRewardType.Energy:
                    texture_path = "Textures/Generic/icon_energy";
                    texture = Resources.Load<Texture>(texture_path);
                    if (m_rewardname != null)
                    {
                        m_rewardname.text = string.Format(Text.Get("DL_ENERGY") + " {0}", data.RewardAmount.ToString());
                    }
                    break;
                case MDailyLoginReward.DailyLoginRewardType.HeroPower:
                    texture_path = "Textures/Generic/icon_heropower";
                    texture = Resources.Load<Texture>(texture_path);
                    if (m_rewardname != null)
                    {
                        m_rewardname.text = string.Format(Text.Get("DL_HEROPOWER") + " {0}", data.RewardAmount.ToString());
                    }
                    break;
            }

            if (m_headTexture != null)
            {
                m_headTexture.SetTexture(texture);
            }
        }
    }

    private void PopulateObjectList()
    {
        m_objectList = new List<CustomObject>();
       
        // Looks up days 1 to 30 and skips any missing day, so later entries shift down and the
        // list index no longer equals the day minus one.
        for (int i = 0; i < 30; i++)
        {
            if (m_dailyLoginDict != null)
            {
                if (m_dailyLoginDict.ContainsKey((i + 1).ToString()))
                {
                    MDailyLoginReward data = m_dailyLoginDict[(i + 1).ToString()];
                    CustomObject obj;
                    
                    obj = new CustomObject();
                    obj.m_type = (int)data.RewardType;

                    switch (data.RewardType)
                    {
                        case MDailyLoginReward.DailyLoginRewardType.EvolutionMaterial:
                            obj.m_obj = GameUtility.GetMetaManager().GetMetaObject((long)data.RewardAmount, "evo_material_list");
                            break;
                        case MDailyLoginReward.DailyLoginRewardType.Unit:
                            obj.m_obj = GameUtility.GetMetaManager().GetMetaObject((long)data.RewardAmount, "unit_stats");
                            break;
                    }

                    m_objectList.Add(obj);
               }
            }
        }

        // Item count is the number of days found; the base class creates m_createdItems from it.
        CreateList(m_objectList.Count, m_objectList.Count, m_gap, m_maxCol, ListType.Horizontal, false);
    }

    private void PopulateData()
    {
        for (int i = 0; i < m_objectList.Count; i++)
        {
            // Days before the current one are shown as claimed; e.g. with m_day 5, indices 0 to 3
            // (days 1 to 4) are claimed and day 5 onward are not.
            if (i + 1 < m_day)
            {
                InitItemData(i, m_objectList[i].m_type, m_objectList[i].m_obj, i + 1, true);
            }
            else
            {
                InitItemData(i, m_objectList[i].m_type, m_objectList[i].m_obj, i + 1, false);
            }
        }
    }

    /// <summary>
    /// The params array is forwarded unchanged, so its order must match what
    /// DailyRewardItem.SetData unpacks.
    /// </summary>
    private void InitItemData(int index, params object[] data)
    {
        m_createdItems[index].GetComponent<DailyRewardItem>().SetData(data);
    }


    /// <summary>
    /// Marks item m_day - 1, which lines up with the day only if every earlier day had a table
    /// entry.
    /// </summary>
    private void Claim()
    {
        m_createdItems[m_day - 1].GetComponent<DailyRewardItem>().SetClaim(true);
        // The popup closes one second later so the claimed marker is seen; the close event fires
        // at once, before that.
        StartCoroutine(HoldTimer(1.0f));

        if(ON_DAILY_CLOSE != null) ON_DAILY_CLOSE.InvokeEvent();
    }

    private IEnumerator HoldTimer(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Service.Get<PopupService>().CloseTopestPopup(false);
    }
}
