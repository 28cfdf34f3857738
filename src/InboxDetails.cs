/*
 * Fills and lays out the inbox message detail view and handles its buttons. Refresh resets the
 * scroll panel and picks one of four fixed panel sizes from whether the message has a reward and a
 * banner. It then stacks the message, the optional link button and the optional reward container
 * downward from y 0, sizes the drag collider to the measured content, and resets the scroll panel
 * again. LoadRewardsContainer fills the reward slots from the message's gifts. Claiming checks
 * three refusal cases in order before asking for the rewards. Closing, and claiming on
 * non-broadcast messages, are reported through static events.
 */
using System;
using System.Collections.Generic;
using EvbeDor;
using UnityExtensions;
using UnityEngine;

public class InboxDetails : MonoBehaviour {
    public InboxObject m_inboxObject;

    public GameObject m_closeButton;

    public GameObject m_claimButton;
    public GameObject m_linkButton;

    public UITexture m_bannerTexture;
    public UILabel m_titleLabel;
    public UILabel m_messageLabel;
    public UILabel m_rewardClaimedLabel;
    [SerializeField]
    private UILabel m_linkButtonLabel;
    [SerializeField]
    private UILabel m_claimButtonLabel;

    public GameObject m_rewardContainer;
    /// <summary>
    /// Holds the reward slots. LoadRewardsContainer reads indices 0 to 7, so the list needs at
    /// least eight entries, and each slot's first child is used as its icon.
    /// </summary>
    public List<GameObject> m_rewardObjectList;

    public BoxCollider m_collider;
    public GameObject m_scrollContentContainer;
    public GameObject m_scrollPanel;
    public GameObject m_scrollPanelBackground;
    public GameObject m_scrollBarBGObject;
    /// <summary>
    /// These static events are shared by every instance. The close handler raises the first event,
    /// and the claim handler raises the second event for non-broadcast messages.
    /// </summary>
    public static GalnovoAction OnInboxDetailCloseButtonClicked;
    public static GalnovoAction OnInboxDetailClaimRewardsButtonClicked;

    void OnEnable() {
    }

    void OnDisable() {
    }

    void Start() {
        UIEventListener.Get(m_closeButton).onClick += OnCloseDetailsButtonClicked;
        UIEventListener.Get(m_claimButton).onClick += OnClaimRewardsButtonClicked;
        UIEventListener.Get(m_linkButton).onClick += OnLinkButtonClicked;
        m_linkButtonLabel.text = Text.Get("BUTTON_LINK");
        m_claimButtonLabel.text = Text.Get("BUTTON_CLAIM");
        m_rewardClaimedLabel.text = Text.Get("INBOX_DETAIL_REWARD_CLAIMED");
    }

    private void LoadRewardsContainer() {
        // Eight slots are always visited. Gifts beyond the eighth are not shown, and slots past
        // the gift count are hidden.
        for (int i = 0; i < 8; i++) {
            GameObject rewardSlot = m_rewardObjectList[i];
            if (i < m_inboxObject.Gift.Count) {
                rewardSlot.SetActive(true);
                GameObject iconObject = null;
                // The loop takes the first child and stops, so the icon must be the slot's first
                // child in the hierarchy.
                foreach (Transform child in rewardSlot.transform) {
                    iconObject = child.gameObject;
                    break;
                }

                Texture rewardTexture = null;
                // Gift types are compared case-insensitively. A type that matches no branch leaves
                // rewardTexture null, so the slot keeps whatever icon it showed before.
                if (m_inboxObject.Gift[i].type.Equals("gold", StringComparison.OrdinalIgnoreCase)) {
                    rewardTexture = Resources.Load<Texture>("Textures/Generic/icon_coin");
                }
                else if (m_inboxObject.Gift[i].type.Equals("premium_currency", StringComparison.OrdinalIgnoreCase)) {
                    rewardTexture = Resources.Load<Texture>("Textures/Generic/icon_premium");
                }
                else if (m_inboxObject.Gift[i].type.Equals("unit", StringComparison.OrdinalIgnoreCase)) {
                    int unitID = m_inboxObject.Gift[i].key;
                    MUnit mUnitData = (MUnit)GameUtility.GetMetaManager().GetMetaObject(unitID, "unit_stats");
                    // A unit ID that is missing from the meta table leaves the icon unchanged
                    // instead of failing.
                    if (mUnitData != null) {
                        rewardTexture = mUnitData.GetIconThumbnailTexture();
                    }
                }
                else if (m_inboxObject.Gift[i].type.Equals("social_currency", StringComparison.OrdinalIgnoreCase)) {
                    rewardTexture = Resources.Load<Texture>("Textures/Generic/icon_social");
                }
                else if (m_inboxObject.Gift[i].type.Equals("energy", StringComparison.OrdinalIgnoreCase)) {
                    rewardTexture = Resources.Load<Texture>("Textures/Generic/icon_energy");
                }
                else if (m_inboxObject.Gift[i].type.Equals("hero_power", StringComparison.OrdinalIgnoreCase)) {
                    rewardTexture = Resources.Load<Texture>("Textures/Generic/icon_heropower");
                }
                else if (m_inboxObject.Gift[i].type.Equals("evo_material", StringComparison.OrdinalIgnoreCase)) {
                    int evoMaterialId = m_inboxObject.Gift[i].key;
                    // Evolution material icons are loaded by the raw key with no padding, so key 5
                    // loads "Textures/EvolveMatThumbnails/5".
                    rewardTexture = Resources.Load<Texture>("Textures/EvolveMatThumbnails/" + evoMaterialId.ToString());
                }
                if (rewardTexture != null) {
                    iconObject.GetComponent<UITexture>().mainTexture = rewardTexture;
                }

                foreach (Transform child in rewardSlot.transform) {
                    if(child.name == "Label") {
                        child.GetComponent<UILabel>().text = m_inboxObject.Gift[i].quantity.ToString();
                        break;
                    }
                }
            }
            else {
                rewardSlot.SetActive(false);
            }
        }
    }

    public void Refresh() {
        // The scroll panel is reset and the content container is moved back to its origin before
        // anything is measured, so the offsets below start from y 0 whatever the previous message
        // scrolled to.
        m_scrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
        m_scrollContentContainer.gameObject.transform.localPosition = new Vector3(0, 0, -5);

        // This running offset moves downward as each block is placed.
        float currentMessageOffset = 0;

        //Set Title
        m_titleLabel.text = m_inboxObject.Title;

        //Set Banner
        if (m_inboxObject.HasBanner()) {
            m_bannerTexture.gameObject.SetActive(true);
            string bannerID = m_inboxObject.GetBannerName();
            Service.Get<BannerAssetService>().SetBannerTexture(m_bannerTexture, bannerID, "inbox", bannerID);
        }
        else {
            m_bannerTexture.gameObject.SetActive(false);
        }

        //Set various position and clip range
        if(m_inboxObject.GotReward && m_inboxObject.HasBanner()) {
            m_scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0, -140f, 540f, 290f);
            m_scrollPanel.transform.localPosition = new Vector3(0, 50, -2);

            m_scrollPanelBackground.transform.localScale = new Vector3(560, 290, 1);
            m_scrollPanelBackground.transform.localPosition = new Vector3(0, -95, -1);

            m_scrollBarBGObject.transform.localScale = new Vector3(15, 280, 1);
            m_scrollBarBGObject.transform.parent.localPosition = new Vector3(268, 45, -15);
        }
        else if(m_inboxObject.GotReward && !m_inboxObject.HasBanner()) {
            m_scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0, -245f, 540f, 500f);
            m_scrollPanel.transform.localPosition = new Vector3(0, 245, -2);

            m_scrollPanelBackground.transform.localScale = new Vector3(560, 500, 1);
            m_scrollPanelBackground.transform.localPosition = new Vector3(0, 10, 0);

            m_scrollBarBGObject.transform.localScale = new Vector3(15, 480, 1);
            m_scrollBarBGObject.transform.parent.localPosition = new Vector3(268, 250, -15);
        }
        else if (!m_inboxObject.GotReward && m_inboxObject.HasBanner()) {
            m_scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0, -170f, 540f, 370f);
            m_scrollPanel.transform.localPosition = new Vector3(0, 40, -2);

            m_scrollPanelBackground.transform.localScale = new Vector3(560, 370, 1);
            m_scrollPanelBackground.transform.localPosition = new Vector3(0, -130, 0);

            m_scrollBarBGObject.transform.localScale = new Vector3(15, 350, 1);
            m_scrollBarBGObject.transform.parent.localPosition = new Vector3(268, 45, -15);
        }
        else if (!m_inboxObject.GotReward && !m_inboxObject.HasBanner()) {
            m_scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0, -260f, 540f, 560f);
            m_scrollPanel.transform.localPosition = new Vector3(0, 40, -2);

            m_scrollPanelBackground.transform.localScale = new Vector3(560, 560, 1);
            m_scrollPanelBackground.transform.localPosition = new Vector3(0, -20, 0);

            m_scrollBarBGObject.transform.localScale = new Vector3(15, 540, 1);
            m_scrollBarBGObject.transform.parent.localPosition = new Vector3(268, 247, -15);
        }

        //Set Message
        m_messageLabel.text = m_inboxObject.Message;
        // The message is placed at the current offset, which is 0 at this point.
        m_messageLabel.gameObject.transform.localPosition = new Vector3(m_messageLabel.gameObject.transform.localPosition.x, currentMessageOffset, -1);

        float originalMessageOffset = currentMessageOffset;
        // The bounds are taken from the label's parent, so the height measured here is that of the
        // parent's widgets and not only the label's.
        Bounds messageLabelBounds = NGUIMath.CalculateRelativeWidgetBounds(m_messageLabel.gameObject.transform.parent.gameObject.transform);
        // Example: a message block 100 high moves the offset from 0 to -120, which includes the
        // 20-unit gap.
        currentMessageOffset -= messageLabelBounds.size.y + 20;

        //Set Link Button
        if(m_inboxObject.BroadcastLink != 0) {
            m_linkButton.SetActive(true);

            //Get the height of the button
            float linkButtonHeight = 0;
            // The button height is taken from the y scale of its child named "Background". If that
            // child is missing, the height counts as 0.
            foreach (Transform child in m_linkButton.transform) {
                if (child.name == "Background") {
                    linkButtonHeight = child.gameObject.transform.localScale.y;
                    break;
                }
            }

            // The button is centred half its height below the current offset. Continuing the
            // example with a height 60, it sits at -150, and the offset ends at -200 after the
            // 20-unit gap.
            currentMessageOffset -= (linkButtonHeight / 2f);
            m_linkButton.transform.localPosition = new Vector3(0, currentMessageOffset, -1);
            currentMessageOffset -= (linkButtonHeight / 2f) + 20;
        }
        else {
            m_linkButton.SetActive(false);
        }

        //Set Reward Container
        if(m_inboxObject.GotReward) {
            m_rewardContainer.SetActive(true);
            m_rewardContainer.transform.localPosition = new Vector3(0, currentMessageOffset, -1);
            LoadRewardsContainer();
            // The reward container is measured after LoadRewardsContainer has shown or hidden its
            // slots, so its height matches the current gifts.
            currentMessageOffset -= NGUIMath.CalculateRelativeWidgetBounds(m_rewardContainer.gameObject.transform).size.y;

            // A reward that has already been claimed shows the claimed label in place of the claim
            // button.
            if(m_inboxObject.IsRewardClaimed()) {
                m_rewardClaimedLabel.gameObject.SetActive(true);
                m_claimButton.SetActive(false);
            }
            else {
                m_rewardClaimedLabel.gameObject.SetActive(false);
                m_claimButton.SetActive(true);
            }
        }
        else {
            m_rewardContainer.SetActive(false);
            m_rewardClaimedLabel.gameObject.SetActive(false);
            m_claimButton.SetActive(false);
        }

        Bounds scrollContentBounds = NGUIMath.CalculateRelativeWidgetBounds(m_scrollContentContainer.gameObject.transform);
        float boxSize = scrollContentBounds.size.y;
        // The collider is as tall as the content and centred half that height below 0, so it spans
        // from 0 down to the bottom of the content. For example, a height of 400 gives a centre of
        // -200.
        m_collider.size = new Vector3(m_collider.size.x, boxSize, 0);
        m_collider.center = new Vector3(0, boxSize * -0.5f, m_collider.center.z);
        // This second reset makes the draggable panel use the newly sized content.
        m_scrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    void OnCloseDetailsButtonClicked(GameObject param) {
        Debug.Log("DEBUG_INBOX: Close Details Button has been pressed");
        OnInboxDetailCloseButtonClicked.InvokeEvent();
    }

    void OnClaimRewardsButtonClicked(GameObject param) {
        Debug.Log("DEBUG_INBOX: Claim Rewards Button has been pressed");

        // The checks run in this order, so a message without a reward reports that case before the
        // claimed or expired cases.
        if(!m_inboxObject.GotReward) {
            Service.Get<PopupService>().ShowGeneralPopup(
                Text.Get("POPUP_INBOX_CLAIM_FAILURE_TITLE"),
                Text.Get("POPUP_INBOX_CLAIM_FAILURE_MESSAGE_NO_REWARD"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) => {
                    Service.Get<PopupService>().CloseTopestPopup();
                },
                string.Empty,
                null
            );
            return;
        }

        if(m_inboxObject.IsRewardClaimed()) {
            Service.Get<PopupService>().ShowGeneralPopup(
                Text.Get("POPUP_INBOX_CLAIM_FAILURE_TITLE"),
                Text.Get("POPUP_INBOX_CLAIM_FAILURE_MESSAGE_CLAIMED"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) => {
                    Service.Get<PopupService>().CloseTopestPopup();
                },
                string.Empty,
                null
            );
            return;
        }

        if(m_inboxObject.IsExpire()) {
            Service.Get<PopupService>().ShowGeneralPopup(
                Text.Get("POPUP_INBOX_CLAIM_FAILURE_TITLE"),
                Text.Get("POPUP_INBOX_CLAIM_FAILURE_MESSAGE_EXPIRED"),
                ErrorType.OtherErrors,
                Text.Get("BUTTON_OK"),
                (action) => {
                    Service.Get<PopupService>().CloseTopestPopup();
                },
                string.Empty,
                null
            );
            return;
        }

        //Send request to server for reward
        m_inboxObject.ClaimRewards();
        Service.Get<HUDService>().RefreshHUD();

        //Refresh Reward Display
        if (m_inboxObject.IsBroadcast) {
            m_rewardClaimedLabel.gameObject.SetActive(true);
            m_claimButton.SetActive(false);
        }
        else {
            OnInboxDetailClaimRewardsButtonClicked.InvokeEvent(false, m_inboxObject.MessageID);
        }

        //Pop toast communication
        Service.Get<PopupService>().ShowGeneralPopup(
            Text.Get("POPUP_COLLECTED_REWARD_TITLE"),
            Text.Get("POPUP_COLLECTED_REWARD_DESCRIPTION"),
            ErrorType.OtherErrors,
            Text.Get("BUTTON_OK"),
            (action) => {
                Service.Get<PopupService>().CloseTopestPopup();
            },
            string.Empty,
            null
        );
    }

    void OnLinkButtonClicked(GameObject param) {
        // Only a link value of 2 does anything: it closes the top popup and opens the gacha popup.
        // Values 3 and 4 do nothing, and any other value falls through silently.
        switch(m_inboxObject.BroadcastLink) {
            case 4:
                break;
            case 3:
                break;
            case 2:
                EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
                EvbeDor.Service.Get<PopupService>().ShowGachaPopup();
                break;
        }
    }
}
