/*
 * Runs a story list popup. Start fills a grid with one StoryListButton per mission log entry and
 * shows the list. A click on the list passes the chapter to a coroutine that loads the thumbnails
 * of that mission's unit rewards one after another, then hides the list and shows StoryDetails for
 * that chapter. The close and claim-rewards events from the details both bring the list back, and
 * the back button closes the popup and opens the info screen.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;
using GameParameters;
using EvbeDor;
using UnityExtensions;

public class StoryInfoPopupHandler : MonoBehaviour
    {
        public Camera m_camera;
        public GameObject m_main;
        public GameObject m_details;
        public GameObject m_backButton;
        public GameObject m_scrollPanel;
        
        public UILabel m_titleLabel;
        
        public StoryInfoPopupHandler()
        {
        }
        private void OnEnable()
        {
            // These events are static, so subscribing here and unsubscribing in OnDisable keeps a
            // disabled or destroyed popup from receiving them.
            StoryListButton.OnStoryListButtonClicked += OnButtonListStoryClicked;
            StoryDetails.OnStoryDetailClaimRewardsButtonClicked += OnDetailCloseButtonClicked;
            StoryDetails.OnStoryDetailCloseButtonClicked += OnDetailCloseButtonClicked;
        }
        
        private void OnDisable()
        {
            StoryListButton.OnStoryListButtonClicked -= OnButtonListStoryClicked;
            StoryDetails.OnStoryDetailClaimRewardsButtonClicked -= OnDetailCloseButtonClicked;
            StoryDetails.OnStoryDetailCloseButtonClicked -= OnDetailCloseButtonClicked;
        }
        
        private void Awake()
        {
            AnalyticsManager.trackViewCount("MISSION_LOG_PAGE");
        }
        
        private void Start()
        {
            Service.Get<HUDService>().SetHUDTitle(Text.Get("HUD_INFO"));
            m_titleLabel.text = Text.Get("HUD_STORY");
            UIEventListener.Get(m_backButton.gameObject).onClick += OnStoryBackButtonClicked;

            PopulateScrollPanel();
            
            m_main.SetActive(true);
            m_details.SetActive(false);
        }
        
        private void PopulateScrollPanel()
        {
            Transform panel = m_scrollPanel.transform.Find("Grid");
            
            
            
            foreach(KeyValuePair<int, MissionLogStatus> log in GameUtility.GetGamePlayer().missionLogDict) {
                // Each button is keyed by the dictionary's chapter key, and the grid is
                // repositioned only once, after all buttons are added.
                GameObject button = NGUITools.AddChild(panel.gameObject, Resources.Load("Info/StoryListButton") as GameObject);
                StoryListButton bc = button.GetComponent<StoryListButton>();
                bc.Init(log.Key);
            }
            
            panel.gameObject.GetComponent<UIGrid>().Reposition();

        }

        private void OnStoryBackButtonClicked(GameObject param)
        {
            Debug.Log("DEBUG_STORY: Back Button has been pressed");
            Service.Get<PopupService>().CloseTopestPopup(false);
            Service.Get<PopupService>().ShowInfo();
        }
        
        private void OnButtonListStoryClicked(object[] param)
        {

            // param[0] must be a boxed int chapter; otherwise the cast throws.
            int chapter = (int) param[0];

            // The coroutine is started by name, so StopCoroutine with the same name can stop it.
            StartCoroutine("PreloadUnitThumbnail", chapter);

        }

        /// <summary>
        ///  Helper method preload thumbnails of Units to be rewarded from this story, then show its details
        /// </summary>

     
	 private IEnumerator  PreloadUnitThumbnail(int chapter)
    {

	        // The chapter must exist in mission_dict; otherwise the lookup throws before anything
	        // is shown.
	        MStory missionEntry = MasterDataTable.mission_dict[chapter];

        List<uint> UnitIDs = new List<uint>();
        GC.Collect();
       

        List<KeyValuePair<string, string>> requiredUnitRewards = MissionRewards.getMissionUnitRewards(missionEntry.RewardItemID);

        // If we have a unit reward, load needed data
        UnitAssetService unitAssetService = Service.Get<UnitAssetService>();

			foreach (KeyValuePair<string, string> unitBundle in requiredUnitRewards)
			{
				// The first five characters of each reward key are dropped and the rest is parsed
				// as a unit ID. A key that is too short, or whose remainder is not a number,
				// throws. Each thumbnail load finishes before the next one begins.
				yield return StartCoroutine(unitAssetService.loadSingleUnitFlow( uint.Parse(unitBundle.Key.Substring(5)) ,UnitBundleLoader.UNIT_ASSET_TYPE.THUMB, false, false));

			}
			m_main.SetActive(false);
			m_details.SetActive(true);
			// The chapter is set before Refresh so the details show the chosen story.
			m_details.GetComponent<StoryDetails>().m_chapter = chapter;
			m_details.GetComponent<StoryDetails>().Refresh();
		GC.Collect();

    }

        private void OnDetailCloseButtonClicked(object[] param)
        {

            m_main.SetActive(true);
            m_details.SetActive(false);
        }


        private void OnDetailClaimRewardsButtonClicked(object[] param)
        {
            m_details.SetActive(false);
            m_main.SetActive(true);
        }
 

    }
