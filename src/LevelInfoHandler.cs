/*
 * Fills a mission info popup for the level in QuestStatus.m_currentlID: its name, up to three
 * earned stars, stamina cost, and a vertical list of loot nodes cloned from a hidden template.
 * OnEnterClicked checks energy, unit inventory and team cost before opening battle select. When
 * energy or inventory falls short, it asks ShopService for a prompt and sets m_launchShop, so the
 * next OnIAPListOpen event opens the IAP-only shop once. OnCloseClicked reopens the bottom HUD and
 * closes the popup.
 */
using UnityEngine;
using UnityExtensions;
using System.Collections;
using System.Collections.Generic;

public class LevelInfoHandler : MonoBehaviour
{
    [SerializeField]
    private UILabel m_mission_name;
    [SerializeField]
    private UISprite m_star1;
    [SerializeField]
    private UISprite m_star2;
    [SerializeField]
    private UISprite m_star3;
    [SerializeField]
    private GameObject m_loot_node;
    [SerializeField]
    private UILabel m_cost;

    private QuestService m_service;

    /// <summary>
    /// Set only by OnEnterClicked after a shop prompt, then cleared by OnIAPListLaunch, so an IAP
    /// list event without a prior prompt is ignored.
    /// </summary>
    private bool m_launchShop;
    private static GalnovoAction su;

    readonly string STAR_ACTIVE = "star_yellow";
    readonly string STAR_INACTIVE = "star_blue";
    readonly string UNIT_STRING = "Unit Chance";

    readonly Vector3 LOOT_OFFSET = new Vector3(0, -113.0f, 0);

    void OnEnable()
    {
        ShopService.OnIAPListOpen += OnIAPListLaunch;
    }

    /// <summary>
    /// The event is accessed through the type, so the handler must be removed here or the event
    /// would keep calling into a disabled popup.
    /// </summary>
    void OnDisable()
    {
        ShopService.OnIAPListOpen -= OnIAPListLaunch;
    }

    private void OnIAPListLaunch(params object[] param)
    {
        if(m_launchShop)
        {
            EvbeDor.Service.Get<IAPService>().launchLocation = "level_info";
            EvbeDor.Service.Get<PopupService>().ShowShopPopup(ShopState.ShopStateIAPOnly, HUDHandler.HUDTabs.QuestTab);
            m_launchShop = false;
        }
    }

    void Awake()
    {
        m_launchShop = false;
        m_service = EvbeDor.Service.Get<QuestService>();
        MLevelStats stat = m_service.GetZone().GetLevelStatsByID((uint)QuestStatus.m_currentlID);
        Debug.Log(stat + " " + stat.StageName);
        m_mission_name.SetLocalizedText(stat.StageName);

        // Stars light up cumulatively. A reward level of 2 turns the first two yellow and leaves
        // the third blue; 0 leaves all blue; anything above 3 lights all three.
        int missionComplete = m_service.GetRewardLevel((uint)QuestStatus.m_currentlID);

        m_star1.spriteName = STAR_INACTIVE;
        m_star2.spriteName = STAR_INACTIVE;
        m_star3.spriteName = STAR_INACTIVE;

        if(missionComplete >= 1)
        {
            m_star1.spriteName = STAR_ACTIVE;
        }

        if(missionComplete >= 2)
        {
            m_star2.spriteName = STAR_ACTIVE;
        }

        if(missionComplete >= 3)
        {
            m_star3.spriteName = STAR_ACTIVE;
        }

        List<MMasterLoot> lootlist = stat.GetLootItems();
        List<MMasterLoot> list_object = new List<MMasterLoot>();

        // Only evolution materials (nonzero EvolveMaterialId) and entries named UNIT_STRING are
        // kept; all other loot is dropped.
        foreach(MMasterLoot loot in lootlist)
        {
            if(loot.EvolveMaterialId == 0 && !loot.Name.Equals(UNIT_STRING))
            {
                continue;
            }
            else
            {
                list_object.Add(loot);
            }
        }

        list_object.Sort(MMasterLoot.CompareLoots);

        this.StartTask(PopulateList(stat, list_object));
        // Clones switch themselves on in CreateLootNode, so hiding the template leaves them
        // visible.
        m_loot_node.SetActive(false);

        m_cost.text = stat.CostStamina.ToString();
    }

    private IEnumerator PopulateList(MLevelStats level, List<MMasterLoot> loot_list)
    {
        Debug.Log("populating task");
        UnitAssetService unit_loader = EvbeDor.Service.Get<UnitAssetService>();

        // Counts only the nodes actually created, so skipped entries leave no gaps. Example: the
        // third node sits at 2 × -113 = -226 below the template.
        int count = 0;
        foreach(MMasterLoot loot in loot_list)
        {
            if(loot.EvolveMaterialId != 0)
            {
                //it's an evo mat
                MEvolutionMaterial mat = m_service.GetMaterial((uint)loot.EvolveMaterialId);
                if(mat != null)
                {
                    GameObject node_object = CreateLootNode(level, count);
                    LevelInfoNode nodeinfo = node_object.GetComponent<LevelInfoNode>();
                    nodeinfo.SetMatData(mat);
                    count++;
                }
            }
            else if(loot.Name.Equals(UNIT_STRING))
            {
                // Unit-chance entries create no node here; they only wait one frame.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Setting transform.parent keeps the world transform, so local scale and position are reset
    /// afterwards to match the template's layout.
    /// </summary>
    private GameObject CreateLootNode(MLevelStats level, int count)
    {
        GameObject node_object = Instantiate(m_loot_node) as GameObject;
        node_object.transform.parent = m_loot_node.transform.parent;
        node_object.transform.name = level.ID.ToString();
        node_object.transform.localScale = new Vector3(1f, 1f, 1f);
        node_object.transform.localPosition = m_loot_node.transform.localPosition;
        node_object.transform.localPosition += LOOT_OFFSET * count;
        node_object.SetActive(true);

        return node_object;
    }

    /// <summary>
    /// Opens unit details only when the pressed node carries unit data; other objects are ignored.
    /// </summary>
    private void OnUnitHoldPress(GameObject objClicked)
    {
        LevelInfoNode node = objClicked.GetComponent<LevelInfoNode>();
        if(node != null)
        {
            MUnit unitdata = node.GetUnitData();
            if(unitdata != null)
            {
                GameUtility.LaunchUnitDetailDisplay(unitdata.ID, 1, null, true, false);
            }
        }
    }

    private void OnEnterClicked()
    {
        MLevelStats stat = m_service.GetZone().GetLevelStatsByID((uint)QuestStatus.m_currentlID);
        GamePlayer player = GameUtility.GetGamePlayer();

        if(player.GetEnergy() < stat.CostStamina)
        {
            EvbeDor.Service.Get<ShopService>().OnShopButtonEnergy(Text.Get("QUEST_INSUFFICIENT_ENERGY"));
            m_launchShop = true;
            return;
        }

        // The test is strictly greater, so a player exactly at capacity can still enter.
        if(player.units.Count > player.GetTotalUnitInventoryCapacityCap())
        {
            EvbeDor.Service.Get<ShopService>().ShopButtonIncreaseUnitInventoryCapacity(Text.Get("QUEST_INSUFFICIENT_UNIT_INVENTORY"));
            m_launchShop = true;
            return;
        }
        else if(player.team_capacity_cap < player.GetSelectedFormationCost())
        {
            PopupService service = EvbeDor.Service.Get<PopupService>();

            string text = Text.Get("BUTTON_OK");

            service.ShowGeneralPopup(Text.Get("QUEST_INSUFFICIENT_TEAMCOST_TITLE"), Text.Get("QUEST_INSUFFICIENT_TEAMCOST"), ErrorType.OtherErrors, text, delegate(object[] action)
            {
                EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
            }, string.Empty);

            return;
        }


        // Battle select opens only for levels already completed or reached; otherwise the click
        // does nothing.
        if(m_service.CheckLevelCompleted((uint)QuestStatus.m_currentlID) ||
            m_service.IsReachedQuest((uint)QuestStatus.m_currentlID))
        {
            EvbeDor.Service.Get<PopupService>().ShowBattleSelect();
        }

    }

    private void OnCloseClicked()
    {
        EvbeDor.Service.Get<HUDService>().OpenHUD(true, HUDService.HUDType.Bottom);
        EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
    }
}
