/*
 * Runs a horizontally scrolling quest map screen. Awake offsets the parallax layers, maps each
 * level ID to its building node and decorates each node it finds, then chooses starter selection,
 * special events, or a camera move to the reached quest. Map position lives in the local x of
 * m_foremostground: MapMove tweens it, OnSliderChange writes it from the slider, and Update copies
 * it back into the slider value. Input is gated by enabling the colliders on the slider and on
 * this object, and m_transiting keeps input off through a whole unlock sequence. Node clicks
 * select a node, move the map to it and show m_node_dialog, whose button opens battle selection.
 */
using UnityEngine;
using EvbeDor;
using UnityExtensions;
using System.Collections;
using System.Collections.Generic;
using System;

public class HQuestHandler : MonoBehaviour
{
	[SerializeField]
	GameObject m_background;
	[SerializeField]
	GameObject m_foreground;
    [SerializeField]
    GameObject m_foremostground;
	[SerializeField]
	GameObject m_buildinglist;
	[SerializeField]
	GameObject m_startnode;
	[SerializeField]
	GameObject m_endnode;
	[SerializeField]
    GameObject m_mapController;
	[SerializeField]
	UISlider m_slider;
	[SerializeField]
	GameObject m_quest_node;
    [SerializeField]
    GameObject m_firstLevel;
    [SerializeField]
    GameObject m_node_dialog;
    [SerializeField]
    HQuestMapPathHandler m_follower;
    [SerializeField]
    GameObject m_vortex;

    /// <summary>
    /// Scroll range for the slider: a slider value of 0 to 1 maps to m_foremostground x from 0 down
    /// to -m_sliderMax. It is set in InitMapPos.
    /// </summary>
    float m_sliderMax;
    QuestService m_service;
	UIPanel m_panel;
    bool m_isPressed;
    /// <summary>
    /// Seconds since the slider was last moved. Update starts the fade-out once this passes
    /// m_fadeTime, and OnSliderChange resets it to zero.
    /// </summary>
    float m_triggerSlider;
    /// <summary>
    /// m_bIsShowing is true while the slider counts as visible, m_bIsFading stops Update from
    /// starting more than one fade-out per idle period, and m_bIsTransiting blocks a second fade-in
    /// until SliderFadeIn ends.
    /// </summary>
    bool m_bIsShowing;
    bool m_bIsFading;
    bool m_bIsTransiting;

    /// <summary>
    /// Alpha change per second, so a full fade from 0 to 1 takes about a third of a second.
    /// </summary>
    float m_fadeSpeed = 3.0f;
    readonly float m_fadeTime = 1.5f;
    bool m_hack = true;
    /// <summary>
    /// Used to place m_mapController and as the fixed term in the node-centring formula (screen
    /// width / 2 - MAP_WIDTH / 2 - node x).
    /// </summary>
    readonly float MAP_WIDTH = 4096f;
    /// <summary>
    /// CheckCamBounds keeps the map x inside [-MAP_LENGTH + screen width, 0], so the right edge of
    /// the map never scrolls past the screen.
    /// </summary>
    readonly float MAP_LENGTH = 17708f;
    float m_mapWidth;
    GameObject m_selected_node;
    bool m_map_moving;
    /// <summary>
    /// While true, InputEnabled ignores every request. This stops a nested MapMove from turning
    /// input back on before an unlock sequence has finished.
    /// </summary>
    bool m_transiting;
    /// <summary>
    /// Name given to the quest node cloned under each building. InitCamera and NewUnlockNodeTransit
    /// find the HQuestNode by this child name.
    /// </summary>
    readonly string QUEST_NODE_NAME = "qst";
    /// <summary>
    /// Filled from the out parameter of BattleReqCheck in OnFlattenNodeDialogClicked.
    /// OnIAPListLaunch acts only while it is true.
    /// </summary>
    bool m_launchShop;
    Dictionary<int, GameObject> m_building_nodes;
    /// <summary>
    /// Level ID to building GameObject, holding only levels whose NodeId matches a child of
    /// m_buildinglist. InitCamera and OnFlattenNodeClicked depend on it, so it must be built first.
    /// </summary>
    Dictionary<uint, GameObject> m_flattened_nodes;

	/// <summary>
	/// Subscriptions are paired with the removals in OnDisable, so a disabled handler stops getting
	/// shop and HUD events.
	/// </summary>
	void OnEnable(){
		ShopService.OnIAPListOpen += OnIAPListLaunch;
        BottomHUDButton.QuestButtonPressed += OnQuestSceneShown;
	}
    void OnDisable()
    {
        ShopService.OnIAPListOpen -= OnIAPListLaunch;
        BottomHUDButton.QuestButtonPressed -= OnQuestSceneShown;
    }

	/// <summary>
	/// One-shot: opens the IAP-only shop on the quest tab only after a failed stamina check here
	/// set m_launchShop. It sets launchLocation before the popup opens, then clears the flag so
	/// later list opens are ignored.
	/// </summary>
	void OnIAPListLaunch(params object[] param){
		if (m_launchShop == true) {
			EvbeDor.Service.Get<IAPService>().launchLocation = "story_quest";
            EvbeDor.Service.Get<PopupService>().ShowShopPopup(ShopState.ShopStateIAPOnly, HUDHandler.HUDTabs.QuestTab);
			m_launchShop = false;
		}
	}

    void Awake()
    {
        // Startup order matters here. CheckEvolveComplete may end a tutorial before the tutorial
        // step is read at the end of Awake, and the colliders are switched off until a camera move
        // or AutoLaunchEvents turns input back on.
        AnalyticsManager.trackViewCount("LANDING_PAGE");
        
        // Check if all evolves need to be removed
        CheckEvolveComplete();

        m_launchShop = false;
        m_slider.collider.enabled = false;
        this.gameObject.collider.enabled = false;

        m_service = Service.Get<QuestService>();

        m_service.RefreshZone();
        m_panel = this.gameObject.GetComponent<UIPanel>();

        // The clip range covers the whole root screen, centred on the panel origin.
        m_panel.clipRange = new Vector4(0f, 0f, EvbeDorUtilities.RootScreenWidth(), EvbeDorUtilities.RootScreenHeight());
	    m_slider.sliderValue = 0.01f;

        // Moves the slider down by half the extra height beyond designedHeight. For example, a
        // root height of 800 with a designed height of 640 lowers it by 80.
        m_slider.transform.localPosition += new Vector3(0f, -(EvbeDorUtilities.RootScreenHeight() - EvbeDorUtilities.designedHeight) * 0.5f, 0f);
	
        // Sizes the box collider to the full root screen, so the collider covers the whole visible
        // map area.
        this.gameObject.GetComponent<BoxCollider>().size = new Vector3(EvbeDorUtilities.RootScreenWidth(), EvbeDorUtilities.RootScreenHeight(), 1.0f);

        // Initialise the map position
        InitMapPos();
        // Must run before the InitCamera call below, which reads m_flattened_nodes.
        InitFlattenedNodes();

        // Init HUD Node Dialog buttons
        if (m_node_dialog != null)
        {
            m_node_dialog.SetActive(false);
        }

        // Check if current music is title or not. If not, play
        if(!Service.Get<SoundService>().isMusicPlaying("BGM_TITLE")) Service.Get<SoundService>().Play("BGM_TITLE", SoundOpt.BGM | SoundOpt.BeatSync, "", true);

        // Open HUD
	    Service.Get<HUDService>().OpenHUD();

        // Get inbox data
        Service.Get<InboxService>().GetInboxData();
        Service.Get<ShopService>().GetBundleData();

		// Init Vortex
		InitVortex();

        TutorialService tutorialService = Service.Get<TutorialService>();

        // On the Welcome step only starter selection is shown, and input stays off with the camera
        // untouched. Event mode with a network enables input and shows events. Otherwise
        // InitCamera may play an unlock transit.
        if (tutorialService.CurrentTutorialStep == Tutorial.Step.Welcome)
        {
            Service.Get<PopupService>().ShowStarterSelection();
        }
        else if (QuestStatus.isEvent && !EvbeDorUtilities.IsNetworkNotAvailable())
        {
            AutoLaunchEvents();
        }
        else
        {
            InitCamera(false);
        }
    }

    /// <summary>
    /// Returns at once before the UnitMixers tutorial step. Otherwise it scans the player's units
    /// for one with unit_id 7, stopping at the first match.
    /// </summary>
    void CheckEvolveComplete()
    {
        TutorialService tutorialService = Service.Get<TutorialService>();

        if (tutorialService.CurrentTutorialStep < Tutorial.Step.UnitMixers)
        {
            return;
        }

        Dictionary<string, Unit> unitData = GameUtility.GetGamePlayer().units;
        bool bMixerExists = false;

        foreach (KeyValuePair<string, Unit> kvp in unitData)
        {
            Unit unit = kvp.Value;

            if (unit.unit_id == 7)
            {
                bMixerExists = true;

                break;
            }
        }

        // When no such unit exists, it sets um_tutorialStep to 7, ends the current tutorial and
        // flags the player dirty.
        if (bMixerExists == false)
        {
            GameUtility.GetGamePlayer().um_tutorialStep = 7;
            tutorialService.EndCurrentTutorial(true);

            GameUtility.GetGamePlayer().IsDirty = true;
        }
    }

    void AutoLaunchEvents()
    {
        // This path skips InitCamera, so input has to be enabled here.
        m_slider.collider.enabled = true;
        this.gameObject.collider.enabled = true;
        Service.Get<PopupService>().ShowSpecialEvents();
    }

    void Start()
    {
        TutorialService tutorialService = Service.Get<TutorialService>();

        //change HUD title
        Service.Get<HUDService>().SetHUDTitle(Text.Get("QUEST_TITLE"));

        // The gacha notification is set only while that tutorial is incomplete. Once it is
        // complete the HUD is left as it is.
        if (tutorialService.HasCompleteGachaTutorial() == false)
        {
            if (tutorialService.CanStartGachaTutorial())
            {
                Service.Get<HUDService>().EnableGachaTutorialNotification(true);
            }
            else
            {
                Service.Get<HUDService>().EnableGachaTutorialNotification(false);
            }
        }

        // Check quest progress and show inbox update
        if (Service.Get<QuestService>().CheckNewMissionLog())
        {
            // OK closes this popup, then opens story info and triggers the HUD info. Cancel only
            // closes it.
            Service.Get<PopupService>().ShowGeneralPopup(
                Text.Get("POPUP_NEW_MISSION_LOG_TITLE"),
                Text.Get("POPUP_NEW_MISSION_LOG_DESCRIPTION"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"), param =>
                {
                    Service.Get<PopupService>().CloseTopestPopup(false);
                    Service.Get<PopupService>().ShowStoryInfoPopup();
                    Service.Get<HUDService>().TriggerInfo();
                },
                Text.Get("BUTTON_CANCEL"), param =>
                {
                    Service.Get<PopupService>().CloseTopestPopup(false);
                },
                false);
        }

        tutorialService.CheckIndicatorHighLight();
        new DailyLogin().InitDailyLogin(this);
    }

    void OnQuestSceneShown(params object[] objects)
    {
        // Passing bJump true makes InitCamera move straight to the reached node, skipping the
        // unlock transit even when the previous reached quest differs.
        InitCamera(true);
    }

    void InitCamera(bool bJump = false)
    {
        // Three outcomes. If the reached quest has no node, it enables input and, when the
        // previous quest has a node, fades in that node's stars and moves there. If the reached
        // node is null, it enables input and stops. Otherwise it either plays the unlock transit
        // or moves directly.
        ParentZone data = m_service.GetZone();
        if (!m_flattened_nodes.ContainsKey(data.reached_quest_id))
        {
            m_slider.collider.enabled = true;
            this.gameObject.collider.enabled = true;

            if (m_flattened_nodes.ContainsKey(data.prev_reached_quest_id))
            {
                GameObject nodeObj = m_flattened_nodes[data.prev_reached_quest_id];
                HQuestNode qNode = nodeObj.transform.Find(QUEST_NODE_NAME).GetComponent<HQuestNode>();
                if (qNode != null)
                {
                    // The star fade runs alongside the MapMove started below; neither waits for
                    // the other.
                    qNode.StarsFadeIn().StartTask(this);
                }

                double pos = 0.0;

                // Centring example with screen width 960 and node x 3000: 480 - 2048 - 3000 =
                // -4568, which lies inside [-16748, 0] and is kept. With node x -2000 the result
                // is 432, which is clamped to 0.
                pos = CheckCamBounds(EvbeDorUtilities.RootScreenWidth() / 2 + (-MAP_WIDTH / 2 - nodeObj.gameObject.transform.localPosition.x));

                Vector3 end_pos = new Vector3(
                    (float)pos,
                    m_foremostground.transform.localPosition.y,
                    m_foremostground.transform.localPosition.z
                );
                MapMove(m_foremostground.transform.localPosition, end_pos).StartTask(this);

                // The completion popup keeps coming back on each call until OK copies
                // reached_quest_id into end_of_node_seen.
                if (m_service.GetZone().end_of_node_seen != m_service.GetZone().reached_quest_id)
                {
                    Service.Get<PopupService>().ShowGeneralPopup(
                        Text.Get("QUEST_COMPLETION_TITLE"),
                        Text.Get("QUEST_COMPLETION_MESSAGE"),
                        ErrorType.OtherErrors,
                        Text.Get("BUTTON_OK"),
                        delegate(object[] action) {
                            Service.Get<PopupService>().CloseTopestPopup(false);
                            m_service.GetZone().end_of_node_seen = m_service.GetZone().reached_quest_id;
                            GameUtility.GetGamePlayer().IsDirty = true;
                        });
                }
            }
            return;
        }

        GameObject currentNode = m_flattened_nodes[data.reached_quest_id];
        if (currentNode == null)
        {
            m_slider.collider.enabled = true;
            this.gameObject.collider.enabled = true;
            return;
        }

        Debug.Log(data.prev_reached_quest_id + " " + data.reached_quest_id);

        // A new unlock plays only when the reached quest changed since the last recorded one and
        // this is not a jump.
        if (data.reached_quest_id != data.prev_reached_quest_id && !bJump)
        {
            if (!m_flattened_nodes.ContainsKey(data.prev_reached_quest_id))
            {
                m_slider.collider.enabled = true;
                this.gameObject.collider.enabled = true;
                return;
            }

            GameObject prevNode = m_flattened_nodes[data.prev_reached_quest_id];
            double nPos = 0.0;

            nPos = CheckCamBounds(EvbeDorUtilities.RootScreenWidth() / 2 + (-MAP_WIDTH / 2 - prevNode.gameObject.transform.localPosition.x));

            Vector3 v = new Vector3(
                (float)nPos,
                m_foremostground.transform.localPosition.y,
                m_foremostground.transform.localPosition.z);

            nPos = CheckCamBounds(EvbeDorUtilities.RootScreenWidth() / 2 + (-MAP_WIDTH / 2 - currentNode.gameObject.transform.localPosition.x));

            Vector3 v2 = new Vector3(
                (float)nPos,
                m_foremostground.transform.localPosition.y,
                m_foremostground.transform.localPosition.z);
            NewUnlockNodeTransit(v, v2, prevNode, currentNode).StartTask(this);

            // Runs as soon as the transit coroutine starts, not when it ends. The next InitCamera
            // then sees both IDs equal and takes the direct move.
            GameUtility.GetGamePlayer().UpdatePrevReachedQuest(data);

        }
        else
        {
            double nPos = 0.0;

            nPos = CheckCamBounds(EvbeDorUtilities.RootScreenWidth() / 2 + (-MAP_WIDTH / 2 - currentNode.gameObject.transform.localPosition.x));

            Vector3 v2 = new Vector3(
                (float)nPos,
                m_foremostground.transform.localPosition.y,
                m_foremostground.transform.localPosition.z);
            MapMove(m_foremostground.transform.localPosition, v2).StartTask(this);
        }
    }

    /// <summary>
    /// Clamps x into [-MAP_LENGTH + screen width, 0]. With width 960, -20000 becomes -16748, 50
    /// becomes 0, and -5000 is returned unchanged.
    /// </summary>
    float CheckCamBounds(float xPos)
    {
        float finalPos = xPos;

        if (xPos > 0)
        {
            finalPos = 0;
        }
        else if (xPos < -MAP_LENGTH + EvbeDorUtilities.RootScreenWidth())
        {
            finalPos = -MAP_LENGTH + EvbeDorUtilities.RootScreenWidth();
        }
        else { finalPos = xPos; }

        return finalPos;
    }

    /// <summary>
    /// Lays out clones of m_firstLevel along the unlock chain while m_hack is true. Each clone
    /// shifts 150 in x, and 100 down for each row before wrapping every 3 nodes. The loop stops at
    /// the first level that is neither completed nor reached, or when the chain reaches a level
    /// with ID 0.
    /// </summary>
    void InitNodesWithoutArt()
    {
        if (m_hack == true)
        {
            Vector3 posDisplacement = new Vector3(150, 0, 0);
            Vector3 yDisplacement = new Vector3(0, -100, 0);

            int maxAllowed = 3;
            int xCount = 0;
            int yCount = 0;
            int levelCount = 0;

            MLevelStats level = m_service.GetFirstLevel();

            do
            {
                if (!m_service.CheckLevelCompleted(level.ID) && !m_service.IsReachedQuest(level.ID))
                {
                    break;
                }

                GameObject node = Instantiate(m_firstLevel) as GameObject;
                node.transform.parent = m_firstLevel.transform.parent;
                node.transform.name = level.ID.ToString();
                node.transform.localScale = new Vector3(1, 1, 1);
                node.transform.localPosition = m_firstLevel.transform.localPosition;
                // Offset trace: the nodes land at (0,0), (150,-100), (300,-200), then (450,0),
                // because yCount wraps to 0 after reaching 3.
                node.transform.localPosition += posDisplacement * (float)xCount;
                node.transform.localPosition += yDisplacement * (float)yCount;

                // The label shows a zero-based running index, not the level ID.
                node.transform.Find("name").GetComponent<UILabel>().text = levelCount.ToString();

                Transform stars_1 = node.transform.Find("star1");
                stars_1.gameObject.SetActive(false);
                Transform stars_2 = node.transform.Find("star2");
                stars_2.gameObject.SetActive(false);
                Transform stars_3 = node.transform.Find("star3");
                stars_3.gameObject.SetActive(false);

                {
                    // Stars are cumulative: a rating of 2 turns on star1 and star2, and a rating
                    // of 0 or less leaves all three hidden.
                    int rating = m_service.GetRewardLevel(level.ID);

                    if (rating > 0)
                    {
                        stars_1.gameObject.SetActive(true);
                    }
                    if (rating > 1)
                    {
                        stars_2.gameObject.SetActive(true);
                    }
                    if (rating > 2)
                    {
                        stars_3.gameObject.SetActive(true);
                    }
                }

                yCount++;
                levelCount++;
                xCount++;

                level = m_service.GetLevelById(level.UnlockLocationId);

                if (yCount >= maxAllowed)
                {
                    yCount = 0;
                }

            } while (level.ID != 0);

            // Hides the template once it has been cloned.
            m_firstLevel.SetActive(false);
        }
    }

	void InitMapPos(){
        m_mapWidth = MAP_WIDTH;
        // With screen width 960 this places m_mapController at x = 2048 - 480 = 1568.
        m_mapController.transform.localPosition = new Vector3(m_mapWidth / 2 - (EvbeDorUtilities.RootScreenWidth() / 2), 0.0f, 0.0f);
        // With screen width 960 this gives 17408 - 960 = 16448 as the slider's full range.
        m_sliderMax = (17314 + 94) - EvbeDorUtilities.RootScreenWidth();

        //bg position init
        m_foreground.transform.localPosition += new Vector3(m_background.transform.localScale.x * 0.15f, 0.0f, -1.0f);
        // The foreground and foremost layers are offset by 15% and 33% of the background's x
        // scale, and their z drops by 1. The Init calls below run after these offsets.
        m_foremostground.transform.localPosition += new Vector3(m_background.transform.localScale.x * 0.33f, 0.0f, -1.0f);

        //Set initial positions for me to offset.
        m_background.GetComponent<HQuestBGFollow>().Init();
        m_foreground.GetComponent<HQuestBGFollow>().Init();
        m_buildinglist.GetComponent<HQuestBGFollow>().Init();
	}

    void InitFlattenedNodes()
    {
        m_flattened_nodes = new Dictionary<uint, GameObject>();
        List<MLevelStats> levels = m_service.GetAllLevels();
        // Sorting by node ID decides which found node counts as the previous one. Levels without a
        // matching child are skipped, so each line joins consecutive found nodes.
        levels.Sort(new SortLevelsByNodeID());

        Transform prev_level = null;
        string levelIds = string.Empty;
        foreach (MLevelStats level in levels)
        {
            Transform node = m_buildinglist.transform.Find(level.NodeId.ToString());
            levelIds += level.ID.ToString() + ", ";
            if (node != null)
            {
                // Art guide
                Transform artGuide = node.transform.Find("art_guide");
                if(artGuide != null) artGuide.gameObject.SetActive(false);

                // Node arrow
                Transform arrow = node.transform.Find("arrow");
                if (arrow != null)
                {
                    // The arrow is hidden only for completed levels. Levels that are not completed
                    // keep the arrow in whatever state it was built with.
                    if (m_service.CheckLevelCompleted(level.ID))
                    {
                        arrow.gameObject.SetActive(false);
                    }
                }

                // Linking line
                GameObject linkingLine = null;
                if (prev_level != null)
                {
                    linkingLine = Instantiate(Resources.Load("Quest/Node_Line")) as GameObject;
                    linkingLine.transform.parent = node.transform;
                    // The line is scaled to the distance between the two nodes, 16 units thick.
                    // Nodes at (0,0) and (300,400) give length 500 and an angle of asin(400/500),
                    // about 53.13 degrees.
                    float length = Mathf.Sqrt(Mathf.Pow(node.transform.localPosition.x - prev_level.transform.localPosition.x, 2) + Mathf.Pow(node.transform.localPosition.y - prev_level.transform.localPosition.y, 2));
                    linkingLine.transform.localScale = new Vector3(length, 16, 1);

                    float opposite = (node.transform.localPosition.y - prev_level.transform.localPosition.y);
                    float hypotenuse = length;

                    // Angle of the line
                    float angle = Mathf.Asin(opposite / hypotenuse);
                    linkingLine.transform.Rotate(new Vector3(0, 0, angle * 180 / Mathf.PI));
                    // The line sits at the world-space midpoint of the two nodes with the previous
                    // node's z, then is pushed -3 in local z. It is parented to the current node.
                    linkingLine.transform.position = new Vector3((node.transform.position.x + prev_level.transform.position.x) / 2,
                        (node.transform.position.y + prev_level.transform.position.y) / 2, prev_level.transform.position.z);
                    linkingLine.transform.localPosition += new Vector3(0, 0, -3);
                }

                // Facebook profile picture pedestal
                GameObject avatarPedestal = Instantiate(Resources.Load("Quest/FBpf")) as GameObject;
                avatarPedestal.transform.parent = node.transform;
                avatarPedestal.transform.localScale = new Vector3(1, 1, 1);
                avatarPedestal.transform.localPosition = new Vector3(50, 0, -3);
        
                // Convert.ToInt32 throws OverflowException for a level ID above int.MaxValue. The
                // friend lookup returns null when no score matches.
                FacebookFriend hiscore = GetFBFriendByBuilding(
                    Convert.ToInt32(level.ID)
                    );
                avatarPedestal.GetComponent<FBProfileHandler>().Init(hiscore);

                // Create Node object setting
                GameObject quest_node_object = Instantiate(m_quest_node) as GameObject;
                quest_node_object.transform.parent = node.transform;
                quest_node_object.transform.name = QUEST_NODE_NAME;
                quest_node_object.transform.localScale = new Vector3(1, 1, 1);
                quest_node_object.transform.localPosition = new Vector3(0, 0, -3);

                HQuestNode qNode = quest_node_object.GetComponent<HQuestNode>();
                // The HQuestNode learns whether a friend matched and receives the incoming line,
                // which is null for the first found node.
                qNode.SetLevelData(level, (hiscore != null), linkingLine);

                // Dictionary.Add throws ArgumentException if two levels share an ID.
                m_flattened_nodes.Add(level.ID, node.gameObject);
                prev_level = node;
            }
        }
        Debug.Log(levelIds);

        // Hides the template after every clone has been made from it.
        m_quest_node.SetActive(false);
    }

	/// <summary>
	/// Builds m_building_nodes from building IDs. Each found child gets a pedestal at (50,0,0) and
	/// a half-scale quest node set up by SetBuildingData. A duplicate ID makes Add throw.
	/// </summary>
	void InitBuildingData(){
		m_building_nodes = new Dictionary<int, GameObject>();
		
		List<int> buildingIDs = m_service.GetBuildingIDs();

		foreach( int id in buildingIDs ){
			Transform node = m_buildinglist.transform.Find(id.ToString());
			if( node != null ){
				m_building_nodes.Add(id, node.gameObject);

				GameObject avatarPedestal = Instantiate(Resources.Load("Quest/FBpf")) as GameObject;
				avatarPedestal.transform.parent = node.transform;
				avatarPedestal.transform.localScale = new Vector3(1,1,1);
				avatarPedestal.transform.localPosition = new Vector3(50, 0, 0);
				avatarPedestal.GetComponent<FBProfileHandler>().Init(GetFBFriendByBuilding(id));

				GameObject quest_node_object = Instantiate(m_quest_node) as GameObject;
				quest_node_object.transform.parent = node.transform;
				quest_node_object.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
				quest_node_object.transform.localPosition = new Vector3(0, 0, 0);
				quest_node_object.GetComponent<HQuestNode>().SetBuildingData((uint)id);
			}
		}

		m_quest_node.SetActive(false);
	}

	void InitVortex(){
		// Returns early when no vortex object is assigned. Otherwise the label text is cleared and
		// its background alpha set to 0.
		if (m_vortex == null) {
			return;
		}

		Transform vortex_label = m_vortex.transform.Find("Label");
		Transform vortex_label_BG = m_vortex.transform.Find("LabelBG");
 
		if (EvbeDorUtilities.IsNetworkNotAvailable ()) {
			vortex_label.GetComponent<UILabel>().text = string.Empty;
			vortex_label_BG.GetComponent<UISprite>().alpha = 0.0f;
		} else {
			vortex_label.GetComponent<UILabel>().text = string.Empty;
			vortex_label_BG.GetComponent<UISprite>().alpha = 0.0f;
		}
	}

    /// <summary>
    /// Linear scan of FacebookHelper.fbFriends for a friend whose score equals the ID, returning
    /// null if none match. With several matches, which one is returned depends on dictionary
    /// enumeration order.
    /// </summary>
    FacebookFriend GetFBFriendByBuilding(int _id)
    {
        Dictionary<string, FacebookFriend> friend_scores = FacebookHelper.fbFriends;

        foreach (KeyValuePair<string, FacebookFriend> score in friend_scores)
        {
            if (score.Value.score == _id)
            {
                return score.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlock sequence: first snap to the previous node and fade in its stars, then tween to the
    /// current node and play Unlock. Each step waits with UntilDone, and m_transiting stays true
    /// for the whole run so the nested MapMove calls cannot re-enable input.
    /// </summary>
    IEnumerator NewUnlockNodeTransit(Vector3 from, Vector3 to, GameObject prev_node, GameObject cur_node)
    {
        InputEnabled(false);
        m_transiting = true;
        m_slider.collider.enabled = false;
        this.gameObject.collider.enabled = false;

        HQuestNode prev_quest = prev_node.transform.Find(QUEST_NODE_NAME).GetComponent<HQuestNode>();
        if (prev_quest != null)
        {
            // Since from equals to, the lerp hits the target on the first frame. The map x is set
            // to the previous node's position and this step ends after one frame.
            yield return MapMove(from, from, 1.0f).StartTask(this).UntilDone;
            yield return prev_quest.StarsFadeIn().StartTask(this).UntilDone;
        }

        yield return MapMove(from, to).StartTask(this).UntilDone;

        HQuestNode cur_quest = cur_node.transform.Find(QUEST_NODE_NAME).GetComponent<HQuestNode>();
        if (cur_quest != null)
        {
            yield return cur_quest.Unlock().StartTask(this).UntilDone;
        }

        // Cleared before InputEnabled, because InputEnabled does nothing while m_transiting is
        // true.
        m_transiting = false;
        InputEnabled(true);
        yield return null;
    }

    /// <summary>
    /// Eases only the x of m_foremostground, keeping y and z. time grows by deltaTime * speed
    /// through a double SmoothStep, and the loop ends when the lerp exactly reaches the target at
    /// time 1. That takes about 1/speed seconds, for example about 0.33 s at speed 3.
    /// </summary>
    IEnumerator MapMove(Vector3 from, Vector3 to, float speed = 1)
    {
        InputEnabled(false);
        m_map_moving = true;
        m_slider.collider.enabled = false;
        this.gameObject.collider.enabled = false;

        float time = 0;
        Vector3 calcVector = Vector3.zero;

        while (calcVector != to)
        {
            calcVector = Vector3.Lerp(from, to, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, time)));
            m_foremostground.transform.localPosition = new Vector3(calcVector.x,
                m_foremostground.transform.localPosition.y,
                m_foremostground.transform.localPosition.z);

            time += Time.deltaTime * speed;
            yield return null;
        }

        InputEnabled(true);
        m_map_moving = false;
    }

    /// <summary>
    /// Ignored while an unlock transit runs, so only NewUnlockNodeTransit decides when input comes
    /// back after it.
    /// </summary>
    void InputEnabled(bool bEnable)
    {
        if (m_transiting == false)
        {
            m_slider.collider.enabled = bEnable;
            this.gameObject.collider.enabled = bEnable;
        }
    }

    /// <summary>
    /// The local alpha starts at 0, not at the current value, so each fade-in rises from zero. At
    /// m_fadeSpeed 3 it takes about 0.33 s.
    /// </summary>
    IEnumerator SliderFadeIn()
    {
        ChangeAlpha alphaControl = m_slider.gameObject.GetComponent<ChangeAlpha>();
        float alpha = 0.0f;

        while (alphaControl.m_alpha < 1.0f)
        {
            alpha += m_fadeSpeed * Time.deltaTime;
            alphaControl.m_alpha = alpha;
            yield return null;
        }

        // Allows OnSliderChange to start another fade-in.
        m_bIsTransiting = false;
    }

    IEnumerator SliderFadeOut()
    {
        ChangeAlpha alphaControl = m_slider.gameObject.GetComponent<ChangeAlpha>();
        float alpha = 0.0f;

        while (alphaControl.m_alpha > 0.0f)
        {
            // Leaves at once if OnSliderChange has marked the slider as shown again.
            if (m_bIsShowing)
                break;
            alpha -= m_fadeSpeed * Time.deltaTime;
            alphaControl.m_alpha = alpha;
            yield return null;
        }
    }

	//Keeps the slider in sync with the current position of the map.
    //Also starts fading the slider out once the fade timeout has passed.
	void Update()
	{
		// The inverse of OnSliderChange. With m_sliderMax 16448, a map x of -8224 gives a slider
		// value of 0.5.
		m_slider.sliderValue = -m_foremostground.transform.localPosition.x / m_sliderMax;

        m_triggerSlider += Time.deltaTime;
        if (m_triggerSlider > m_fadeTime && !m_bIsFading)
        {
            m_bIsShowing = false;
            m_bIsFading = true;
            SliderFadeOut().StartTask(this);
        }
	}

    /// <summary>
    /// Maps the slider value to map x as -value * m_sliderMax and passes the same value to
    /// m_follower. It resets the idle timer and starts a fade-in only when none is running and the
    /// slider is not already shown.
    /// </summary>
    void OnSliderChange()
	{
        if (m_follower != null)
            m_follower.SetPosition(m_slider.sliderValue);
        
        m_foremostground.transform.localPosition = new Vector3(-(m_slider.sliderValue * m_sliderMax),
            m_foremostground.transform.localPosition.y,
            m_foremostground.transform.localPosition.z);

        m_triggerSlider = 0;
        if (m_bIsTransiting == false && m_bIsShowing == false)
        {
            m_bIsShowing = true;
            m_bIsTransiting = true;
            m_bIsFading = false;
            SliderFadeIn().StartTask(this);
        }
	}

    void OnFlattenNodeDialogClicked(GameObject objClicked)
    {
        // Uses the level stored in QuestStatus by OnFlattenNodeClicked, not objClicked.
        uint id = (uint)QuestStatus.m_currentlID;
        MLevelStats level = m_service.GetZone().GetLevelStatsByID(id);

        //track quest events for first time user experience analytics
        if (level.NodeId < 6 && !Service.Get<TutorialService>().TutorialComplete)
        {
            switch (level.NodeId)
            {
                case 1:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(
                        AnalyticsConstants.ProgressStep.QUEST_LEVEL_ONE,
                        "level_1_entered");                    
                    break;
                case 2:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(
                        AnalyticsConstants.ProgressStep.QUEST_LEVEL_TWO,
                        "level_2_entered");                    
                    break;
                case 3:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(
                        AnalyticsConstants.ProgressStep.QUEST_LEVEL_THREE,
                        "level_3_entered");                    
                    break;
                case 4:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(
                        AnalyticsConstants.ProgressStep.QUEST_LEVEL_FOUR,
                        "level_4_entered");                    
                    break;
                case 5:
                    AnalyticsManager.trackFirstTimeUserQuestExperience(
                        AnalyticsConstants.ProgressStep.QUEST_LEVEL_FIVE,
                        "level_5_entered");
                    break;

            }
        }
        
        GamePlayer player = GameUtility.GetGamePlayer();
        // A true result stops here. Its out value is kept in m_launchShop so the next IAP list
        // open shows the shop.
        if (GameUtility.BattleReqCheck(level.CostStamina, out m_launchShop))
        {
            return;
        }
        else if (m_service.CheckLevelCompleted(id) || m_service.IsReachedQuest(id))
        {
            QuestStatus.m_currentlID = (SecureUInt)id;
            QuestStatus.isEvent = false;

            // Clears the selection before battle select opens, so the dialog does not stay on
            // screen.
            if (m_selected_node != null)
            {
                m_selected_node.GetComponent<UISprite>().spriteName = "round_nodes_blue";
                m_selected_node = null;
                m_node_dialog.SetActive(false);
            }

			EvbeDor.Service.Get<HUDService>().EnableSquadFrame(false);
            Service.Get<PopupService>().ShowBattleSelect();
        }
    }

    void OnFlattenNodeInfoClicked()
    {
        Service.Get<PopupService>().ShowLevelInfo();
    }

    /// <summary>
    /// Deselects on a map tap. Blue or blue_hl goes back to blue, any other sprite becomes green,
    /// and the dialog is hidden.
    /// </summary>
    void OnMapClick()
    {
        if (m_selected_node != null)
        {
            UISprite _sprite = m_selected_node.GetComponent<UISprite>();
            if (_sprite.spriteName == "round_nodes_blue_hl" || _sprite.spriteName == "round_nodes_blue")
            {
                _sprite.spriteName = "round_nodes_blue";
            }
            else
            {
                _sprite.spriteName = "round_nodes_green";
            }

            m_selected_node = null;
            m_node_dialog.SetActive(false);
        }
    }

    void OnFlattenNodeClicked(GameObject objClicked)
    {
        HQuestNode nodeObj = objClicked.GetComponentInParent<HQuestNode>();
        // When CheckForDLC returns true, clicks on nodes with NodeId 11 or higher are ignored.
        if (nodeObj.GetLevelData().NodeId >= 11 && GameUtility.CheckForDLC())
        { return; }

        nodeObj.Clicked();
        MLevelStats level = nodeObj.GetLevelData();
        if (m_flattened_nodes.ContainsKey(level.ID))
        {
            GameObject targetNode = m_flattened_nodes[level.ID];
            double pos = 0.0;

            pos = CheckCamBounds(EvbeDorUtilities.RootScreenWidth() / 2 + (-MAP_WIDTH / 2 - targetNode.gameObject.transform.localPosition.x));

            Vector3 v = new Vector3(
                (float)pos,
                m_foremostground.transform.localPosition.y,
                m_foremostground.transform.localPosition.z);
            // Speed 3 makes this centring move take about a third of a second.
            MapMove(m_foremostground.transform.localPosition, v, 3.0f).StartTask(this);
        }

        // Read later by OnFlattenNodeDialogClicked when the dialog button is pressed.
        QuestStatus.m_currentlID = (SecureUInt)level.ID;

        // mark the reached quest as clicked
        if (m_service.IsReachedQuest(level.ID) && !m_service.GetZone().b_reached_quest_clicked)
        {
            GameUtility.GetGamePlayer().ReachQuestClicked(m_service.GetZone());
        }

        // Cool selected stuff
        UISprite _sprite = objClicked.GetComponent<UISprite>();
        // Blue sprites become blue_hl and every other sprite becomes green_hl.
        if (_sprite.spriteName == "round_nodes_blue" || _sprite.spriteName == "round_nodes_blue_hl")
        {
            _sprite.spriteName = "round_nodes_blue_hl";
        }
        else
        {
            _sprite.spriteName = "round_nodes_green_hl";
        }

        // Un-highlights the previous selection. When the same node is clicked twice, this resets
        // the sprite just highlighted, and the else branch below hides the dialog, so a second
        // click toggles the node off.
        if (m_selected_node != null)
        {
            UISprite selectedSprite = m_selected_node.GetComponent<UISprite>();
            if (selectedSprite.spriteName == "round_nodes_blue" || selectedSprite.spriteName == "round_nodes_blue_hl")
            {
                selectedSprite.spriteName = "round_nodes_blue";
            }
            else
            {
                selectedSprite.spriteName = "round_nodes_green";
            }
        }

        if (m_selected_node != objClicked)
        {
            m_selected_node = objClicked;
            // The dialog is placed 100 units above the clicked object's grandparent and at z -20,
            // and it shows the level's stamina cost.
            m_node_dialog.transform.localPosition = objClicked.transform.parent.parent.localPosition + new Vector3(0, 100, -20);
            m_node_dialog.SetActive(true);
            m_node_dialog.transform.Find("CostVar").GetComponent<UILabel>().text = level.CostStamina.ToString();
        }
        else
        {
            m_node_dialog.SetActive(false);
            m_selected_node = null;
        }
    }

	void OnBuildingClicked(GameObject objClicked){
		// The grandparent's name must be a numeric building ID, or uint.Parse throws
		// FormatException. Level select opens only for unlocked buildings.
		uint id = uint.Parse(objClicked.transform.parent.parent.name);
		
		Debug.Log("Unlock? "+id+" "+m_service.CheckBuildingUnlocked(id));
		
		if(m_service.CheckBuildingUnlocked(id)){
			QuestStatus.m_currentbID = (SecureUInt)id;
			Service.Get<PopupService>().ShowLevelSelect();
		}
	}
}
