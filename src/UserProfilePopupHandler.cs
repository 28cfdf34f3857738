/*
 * Fills a user profile popup with the local player's ID and level and the stats of the leader
 * card, which is taken as the first unit of the current formation. Start writes every label and
 * then starts LoadUnitTextures. That coroutine loads the leader's assets if needed, sets the big
 * frame texture and instantiates the full unit prefab inside the card object on the popup layer.
 * The back button closes the popup and opens the info screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;

public class UserProfilePopupHandler : MonoBehaviour {
#region REGION_UI
    [SerializeField]
    UILabel m_yourIDLabel;
    [SerializeField]
    private UILabel m_playerLevelLabel;
    [SerializeField]
    private UILabel m_playerIDLabel;
    [SerializeField]
    private UILabel m_leaderCardNameLabel;
    [SerializeField]
    private UILabel m_leaderCardLevelLabel;
    [SerializeField]
    private UILabel m_leaderCardSkillLevelLabel;
    [SerializeField]
    private UILabel m_leaderCardTypeLevelLabel;
    [SerializeField]
    private UILabel m_leaderCardHPLabel;
    [SerializeField]
    private UILabel m_leaderCardATKLabel;
    [SerializeField]
    private UILabel m_leaderCardRECLabel;
    [SerializeField]
    private UILabel m_levelValueLabel;
    [SerializeField]
    private UILabel m_skillLevelValueLabel;
    [SerializeField]
    private UILabel m_typeValueLabel;
    [SerializeField]
    private UILabel m_hpValueLabel;
    [SerializeField]
    private UILabel m_atkValueLabel;
    [SerializeField]
    private UILabel m_recValueLabel;
    [SerializeField]
    private UITexture m_leaderCardFrame;
    [SerializeField]
    private GameObject m_leaderCardObject;
    [SerializeField]
    GameObject m_backButton;
    [SerializeField]
    private GameObject m_rarityObject;
	[SerializeField]
	private UILabel m_titleLabel;
	#endregion
#region LIFECYCLE
        private void Awake()
        {
            AnalyticsManager.trackViewCount("USER_INFO_PAGE");
        }
	
        private void Start () {

			m_titleLabel.text = Text.Get("HUD_USER_PROFILE");
			UIEventListener.Get(m_backButton).onClick += OnBackButtonClicked;
            GamePlayer localPlayer = GameUtility.GetGamePlayer();

            // A null or empty user ID shows the go-online prompt and leaves the ID label blank.
            if (string.IsNullOrEmpty(localPlayer.game_user_id))
            {
                m_yourIDLabel.text = Text.Get("USER_PROFILE_GO_ONLINE");
                m_playerIDLabel.text = string.Empty;
            }
            else
            {
                m_yourIDLabel.text = Text.Get("USER_PROFILE_YOUR_ID");
                m_playerIDLabel.text = localPlayer.game_user_id;
            }

            m_playerLevelLabel.text = Text.Get("USER_PROFILE_PLAYER_LEVEL") + " " + localPlayer.level.ToString();

            m_leaderCardLevelLabel.text = Text.Get("BM_UDD_LEVEL");
            m_leaderCardSkillLevelLabel.text = Text.Get("BM_UDD_ACTIVESKILL");
            m_leaderCardTypeLevelLabel.text = Text.Get("BM_UDD_TYPE");
            m_leaderCardATKLabel.text = Text.Get("BM_UDD_ATK");
            m_leaderCardHPLabel.text = Text.Get("BM_UDD_HP");
            m_leaderCardRECLabel.text = Text.Get("BM_UDD_REC");

            // Index 0 of the active formation is read as the leader, so the formation must hold at
            // least one unit.
            Unit leadercard = localPlayer.GetActiveFormation(localPlayer.curr_formation_id)[0];
            
            m_rarityObject.GetComponent<StarRarityController>().Init(leadercard.getMetaUnit().RarityTier, leadercard.getMetaUnit().MaxRarityTier);
            
            m_leaderCardNameLabel.text = Text.Get(leadercard.getMetaUnit().UnitName);
            // Shown as current level over maximum level, for example 35/60.
            m_levelValueLabel.text = leadercard.GetLevel().ToString() + "/" + leadercard.getMetaUnit().MaxLevel.ToString();
            m_typeValueLabel.text = Text.Get(leadercard.GetMetaClassType().Name);
            m_hpValueLabel.text = leadercard.GetTotalHP().ToString();
            m_atkValueLabel.text = leadercard.GetTotalAttack().ToString();
            m_recValueLabel.text = leadercard.GetTotalRecovery().ToString();
            
            // A skill ID above 0 shows the skill level; otherwise both the skill caption and its
            // value are hidden.
            if (leadercard.GetActiveSkillID() > 0)
            {
                m_skillLevelValueLabel.text = leadercard.skill_level.ToString();
            }
            else
            {
                m_leaderCardSkillLevelLabel.gameObject.SetActive(false);
                m_skillLevelValueLabel.gameObject.SetActive(false);
            }

            StartCoroutine("LoadUnitTextures");
		}
		
	#endregion
#region COROUTINE

        private IEnumerator LoadUnitTextures()
        {
            GamePlayer player = GameUtility.GetGamePlayer();
            Unit leadercard = player.GetActiveFormation(player.curr_formation_id)[0];
            UnitAssetService unit_loader = Service.Get<UnitAssetService>();

            // Only the prefab asset type is checked, but when the prefab is missing every asset
            // type is loaded. The coroutine waits until that load task is done before touching the
            // texture or the prefab.
            if (!unit_loader.isUnitLoaded(leadercard.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.PREFAB))
            {
                yield return this.StartTask(unit_loader.loadSingleUnitFlow(leadercard.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.ALL, false, false)).UntilDone;
            }

            Texture frameTexture = leadercard.getMetaUnit().GetBigFrameTexture();
            // Without a frame texture, the UITexture keeps its current texture.
            if (frameTexture != null)
            {
                m_leaderCardFrame.mainTexture = frameTexture;
            }

            GameObject prefab = leadercard.GetFullUnitPrefab();
            // The unit is instantiated at the prefab's own pose, then parented under the card
            // object and reset to its origin at unit scale.
            GameObject unit_object = (GameObject)Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
            unit_object.SetActive(true);
            unit_object.transform.parent = m_leaderCardObject.transform;
            unit_object.transform.localPosition = new Vector3(0f, 0f, 0f);
            unit_object.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            PrefabAnchorPoint anchorpoint = unit_object.GetComponent<PrefabAnchorPoint>();
            // A PrefabAnchorPoint overrides that placement with its own x/y scale and offset; the
            // z scale stays 1 and the z position stays 0.
            if (anchorpoint != null)
            {
                unit_object.transform.localScale = new Vector3(anchorpoint.scaleX, anchorpoint.scaleY, 1.0f);
                unit_object.transform.localPosition = new Vector3(anchorpoint.x, anchorpoint.y, 0f);
            }

            // Moves the unit and all of its children onto the popup layer, then calls
            // DisableAllFx.
            GameUtility.SetLayerRecursively(unit_object, BH6Constants.GameLayer.Popup);
            GameUtility.DisableAllFx();
        }
		
	#endregion
#region HANDLER

        void OnBackButtonClicked(GameObject param)
        {
            // Same back behaviour as the story popup: close the top popup, then open the info
            // screen.
            Service.Get<PopupService>().CloseTopestPopup(false);
            Service.Get<PopupService>().ShowInfo();
        }

    #endregion
}
