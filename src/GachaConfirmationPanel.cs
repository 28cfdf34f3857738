/*
 * Builds the confirmation dialog shown before buying a gacha, for either the premium or the social
 * currency. A caller sets m_gachaType, m_singleGacha and m_multiGacha, then calls RefreshPanel.
 * That picks a coroutine which fills the title, description, price summary and buy-button labels,
 * and stores each gacha's ID in a button tag. The same coroutine then lays out the button contents
 * and the dialog's vertical stack from the measured sizes of the text it just set. Buy clicks
 * raise the static OnBuyGachaButtonClicked with the gacha type and the stored ID, and the close
 * button only deactivates this object.
 */
using System.Collections;
using UnityEngine;
using UnityExtensions;

public class GachaConfirmationPanel : MonoBehaviour
{
    public UILabel m_titleLabel;

    public UILabel m_descriptionLabel;

    public UILabel m_priceLabel;

    public UILabel m_buySingleLabel;

    public UILabel m_buyMultiLabel;

    public UILabel m_buySingleCostLabel;

    public UILabel m_buyMultiCostLabel;

    public UITexture m_buySingleCostIcon;

    public UITexture m_buyMultiCostIcon;

    public GameObject m_buySingleButton;

    public GameObject m_buyMultiButton;

    public GameObject m_closeButton;

    public GameObject m_singleLabelObject;

    public GameObject m_multiLabelObject;

    public GameObject m_container;

    public UISlicedSprite m_background;

    public GameObject m_gachaPanel;

    /// <summary>
    /// Chooses which refresh coroutine RefreshPanel runs. Types other than premium and social
    /// refresh nothing.
    /// </summary>
    public GachaType m_gachaType;

    /// <summary>
    /// Premium refresh checks this for null; social refresh reads it directly, so it must be set
    /// before a social refresh.
    /// </summary>
    public Gacha m_singleGacha;

    public Gacha m_multiGacha;

    /// <summary>
    /// Static and shared by every instance. Subscribers receive two arguments: the GachaType and
    /// the uint gacha ID.
    /// </summary>
    public static GalnovoAction OnBuyGachaButtonClicked;

    /// <summary>
    /// Filled during refresh with the gacha ID that the matching buy button reports when clicked.
    /// </summary>
    private uint m_buySingleButtonTag;

    private uint m_buyMultiButtonTag;

    /// <summary>
    /// Coroutines are started by name, so the string must match the method name exactly.
    /// </summary>
    public void RefreshPanel()
    {
        if (this.m_gachaType == GachaType.GachaTypePremium)
        {
            base.StartCoroutine("RefreshPremiumPanel");
        }
        else
        {
            if (this.m_gachaType == GachaType.GachaTypeSocial)
            {
                base.StartCoroutine("RefreshSocialPanel");
            }
        }
    }

    private IEnumerator RefreshPremiumPanel()
    {
        if (this.m_singleGacha != null)
        {
            this.m_buySingleButton.SetActive(true);
            // The ID is padded to four digits to form the text key, so ID 7 looks up
            // "GACHA_TITLE_0007".
            this.m_titleLabel.text = Text.Get("GACHA_TITLE_" + this.m_singleGacha.ID.ToString("d4"));
            this.m_descriptionLabel.text = Text.Get("GACHA_DESCRIPTION_" + this.m_singleGacha.ID.ToString("d4"));
            int premiumCurrency = GameUtility.GetGamePlayer().premium_currency;
            // Before the gacha tutorial is completed, 5 is added to the displayed balance. This
            // raises both the "available" figure and the affordable count computed from it.
            if (GameUtility.GetGamePlayer().hasCompletedGachaTutorial == false)
            {
                premiumCurrency += 5;
            }
            string priceString1 = string.Format(Text.Get("PREMIUM_GACHA_PRICE_STRING"), this.m_singleGacha.PremiumCurrencyCost);
            string priceString2 = string.Format(Text.Get("PREMIUM_GACHA_AVAILABLE_STRING"), premiumCurrency);
            // Integer division gives whole pulls affordable. A balance of 23 at cost 5 shows 4, or
            // 5 if the tutorial bonus raises it to 28.
            string priceString3 = string.Format(Text.Get("PREMIUM_GACHA_AMOUNT_STRING"), premiumCurrency / this.m_singleGacha.PremiumCurrencyCost);
            this.m_priceLabel.text = priceString1 + "\n" + priceString2 + "\n" + priceString3;
            this.m_buySingleLabel.text = Text.Get("BUTTON_BUILD");
            this.m_buySingleCostLabel.text = this.m_singleGacha.PremiumCurrencyCost.ToString();
            this.m_buySingleCostIcon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_premium");
            // The tag is only written when a single gacha exists. Without one, the previous value
            // stays in place.
            this.m_buySingleButtonTag = this.m_singleGacha.ID;
        }
        else
        {
            this.m_buySingleButton.SetActive(false);
        }
        if (this.m_multiGacha != null)
        {
            this.m_buyMultiButton.SetActive(true);
            this.m_buyMultiLabel.text = Text.Get("BUTTON_BUILD") + " " + this.m_multiGacha.CardAmount.ToString();
            this.m_buyMultiCostLabel.text = this.m_multiGacha.PremiumCurrencyCost.ToString();
            this.m_buyMultiCostIcon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_premium");
            this.m_buyMultiButtonTag = this.m_multiGacha.ID;
        }
        else
        {
            // Without a multi gacha, the single button is moved to x = 0, keeping its y and z.
            this.m_buyMultiButton.SetActive(false);
            Vector3 single_button_position = this.m_buySingleButton.transform.localPosition;
            this.m_buySingleButton.transform.localPosition = new Vector3(0f, single_button_position.y, single_button_position.z);
        }
        this.m_buyMultiButton.SetActive(false);
        // The label layouts run after the texts are set, because they measure the rendered widget
        // bounds.
        this.AdjustBuySingleButtonLabels();
        this.AdjustBuyMultiButtonLabels();
        // Runs last, since it positions the price label and buttons from the description and price
        // heights measured after their text is set.
        this.AdjustConfirmationWidgets();
        yield return null;
    }

    /// <summary>
    /// Social variant of the premium refresh. It uses social currency costs and icon, and has no
    /// tutorial bonus.
    /// </summary>
    private IEnumerator RefreshSocialPanel()
    {
        GamePlayer player = GameUtility.GetGamePlayer();
        int social_currency = player.social_currency;
        this.m_titleLabel.text = Text.Get("GACHA_TITLE_" + this.m_singleGacha.ID.ToString("d4"));
        this.m_descriptionLabel.text = Text.Get("GACHA_DESCRIPTION_" + this.m_singleGacha.ID.ToString("d4"));
        string price_string_1 = string.Format(Text.Get("SOCIAL_GACHA_PRICE_STRING"), this.m_singleGacha.SocialCurrencyCost);
        string price_string_2 = string.Format(Text.Get("SOCIAL_GACHA_AVAILABLE_STRING"), social_currency);
        // Whole affordable pulls: 100 social currency at cost 30 shows 3.
        string price_string_3 = string.Format(Text.Get("SOCIAL_GACHA_AMOUNT_STRING"), social_currency / this.m_singleGacha.SocialCurrencyCost);
        this.m_priceLabel.text = price_string_1 + "\n" + price_string_2 + "\n" + price_string_3;
        this.m_buySingleLabel.text = Text.Get("BUTTON_BUILD");
        this.m_buySingleCostLabel.text = this.m_singleGacha.SocialCurrencyCost.ToString();
        this.m_buySingleCostIcon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_social");
        // The single button is recentred to x = 0 in both branches, whether or not a multi gacha
        // exists.
        if (this.m_multiGacha == null)
        {
            this.m_buyMultiButton.SetActive(false);
            Vector3 single_button_position = this.m_buySingleButton.transform.localPosition;
            this.m_buySingleButton.transform.localPosition = new Vector3(0f, single_button_position.y, single_button_position.z);
        }
        else
        {
            this.m_buyMultiButton.SetActive(true);
            Vector3 single_button_position = this.m_buySingleButton.transform.localPosition;
            this.m_buySingleButton.transform.localPosition = new Vector3(0f, single_button_position.y, single_button_position.z);
            this.m_buyMultiLabel.text = Text.Get("BUTTON_BUILD") + " " + this.m_multiGacha.CardAmount.ToString();
            this.m_buyMultiCostLabel.text = this.m_multiGacha.SocialCurrencyCost.ToString();
            this.m_buyMultiCostIcon.mainTexture = Resources.Load<Texture>("Textures/Generic/icon_social");
            this.m_buyMultiButtonTag = this.m_multiGacha.ID;
        }
        // Unlike the premium refresh, the single tag is set unconditionally here, outside the
        // multi-gacha check.
        this.m_buySingleButtonTag = this.m_singleGacha.ID;
        this.m_buyMultiButton.SetActive(false);
        this.AdjustBuySingleButtonLabels();
        this.AdjustBuyMultiButtonLabels();
        this.AdjustConfirmationWidgets();
        yield return null;
    }

    /// <summary>
    /// Stacks the widgets top-down from the description label's position. Heights are the measured
    /// bounds multiplied by the local y scale.
    /// </summary>
    private void AdjustConfirmationWidgets()
    {
        float label_height = NGUIMath.CalculateRelativeWidgetBounds(this.m_descriptionLabel.transform).size.y * this.m_descriptionLabel.transform.localScale.y;
        float price_height = NGUIMath.CalculateRelativeWidgetBounds(this.m_priceLabel.transform).size.y * this.m_priceLabel.transform.localScale.y;
        float button_height = 94f;
        float button_padding = 94f;
        // The price label's top sits 15 units below the description's bottom, and z = -5 keeps it
        // in front.
        this.m_priceLabel.transform.localPosition = new Vector3(0f, this.m_descriptionLabel.transform.localPosition.y - label_height - 15f, -5f);
        if (this.m_buySingleButton.activeSelf == true)
        {
            // A button's centre is placed half its 94-unit height plus 15 below the bottom of the
            // price label.
            this.m_buySingleButton.transform.localPosition = new Vector3(0f, this.m_priceLabel.transform.localPosition.y - price_height - button_height * 0.5f - 15f, 0f);
        }
        if (this.m_buyMultiButton.activeSelf == true)
        {
            if (this.m_buySingleButton.activeSelf == true)
            {
                // When both buttons are visible, the multi button sits 89 units (94 - 5) below the
                // single one. Otherwise it takes the single button's slot.
                this.m_buyMultiButton.transform.localPosition = new Vector3(0f, this.m_buySingleButton.transform.localPosition.y - button_height + 5f, 0f);
            }
            else
            {
                this.m_buyMultiButton.transform.localPosition = new Vector3(0f, this.m_priceLabel.transform.localPosition.y - price_height - button_height * 0.5f - 15f, 0f);
            }
        }
        // The background is sized from the container after everything above has moved. For a
        // container height of 300, it becomes 600 × 385 and its parent moves to y = 225.
        float container_height = NGUIMath.CalculateRelativeWidgetBounds(this.m_container.transform).size.y;
        this.m_background.transform.localScale = new Vector3(600f, container_height + 85f, 1f);
        this.m_background.transform.parent.localPosition = new Vector3(0f, container_height * 0.6f + 45f, 0f);
    }

    /// <summary>
    /// Lays out one button's content right to left. The cost icon is placed at minus the cost
    /// label's width, and the text label sits a further icon width plus 20 to the left. The wrapper
    /// is then shifted right by half its measured width so the group sits around the button's
    /// centre.
    /// </summary>
    private void AdjustBuySingleButtonLabels()
    {
        float buy_single_label_x_size = NGUIMath.CalculateRelativeWidgetBounds(this.m_buySingleLabel.gameObject.transform).size.x * this.m_buySingleLabel.transform.localScale.x;
        float buy_single_icon_x_size = this.m_buySingleCostIcon.gameObject.transform.localScale.x;
        float buy_single_icon_label_x_size = NGUIMath.CalculateRelativeWidgetBounds(this.m_buySingleCostLabel.gameObject.transform).size.x * this.m_buySingleCostLabel.transform.localScale.x;
        Vector3 buy_single_label_pos = this.m_buySingleLabel.transform.localPosition;
        Vector3 buy_single_icon_pos = this.m_buySingleCostIcon.transform.localPosition;
        // Example: a cost label 30 wide and an icon 40 wide put the icon at x = -30 and the label
        // at x = -90.
        this.m_buySingleCostIcon.transform.localPosition = new Vector3(-buy_single_icon_label_x_size, buy_single_icon_pos.y, buy_single_icon_pos.z);
        this.m_buySingleLabel.transform.localPosition = new Vector3(-(buy_single_icon_label_x_size + buy_single_icon_x_size + 20f), buy_single_icon_pos.y, buy_single_icon_pos.z);
        // m_singleLabelObject is measured after the moves above, so the centring offset includes
        // the new positions.
        float dummy_label_overall_width = NGUIMath.CalculateRelativeWidgetBounds(this.m_singleLabelObject.transform).size.x;
        float container_margin = dummy_label_overall_width * 0.5f;
        this.m_singleLabelObject.transform.localPosition = new Vector3(container_margin, 0f, -5f);
    }

    /// <summary>
    /// Same right-to-left layout and centring as the single button, applied to the multi button's
    /// widgets.
    /// </summary>
    private void AdjustBuyMultiButtonLabels()
    {
        float buy_multi_label_x_size = NGUIMath.CalculateRelativeWidgetBounds(this.m_buyMultiLabel.gameObject.transform).size.x * this.m_buyMultiLabel.transform.localScale.x;
        float buy_multi_icon_x_size = this.m_buyMultiCostIcon.gameObject.transform.localScale.x;
        float buy_multi_icon_label_x_size = NGUIMath.CalculateRelativeWidgetBounds(this.m_buyMultiCostLabel.gameObject.transform).size.x * this.m_buyMultiCostLabel.transform.localScale.x;
        Vector3 buy_multi_label_pos = this.m_buyMultiLabel.transform.localPosition;
        Vector3 buy_multi_icon_pos = this.m_buyMultiCostIcon.transform.localPosition;
        this.m_buyMultiCostIcon.transform.localPosition = new Vector3(-buy_multi_icon_label_x_size, buy_multi_icon_pos.y, buy_multi_icon_pos.z);
        this.m_buyMultiLabel.transform.localPosition = new Vector3(-(buy_multi_icon_label_x_size + buy_multi_icon_x_size + 20f), buy_multi_icon_pos.y, buy_multi_icon_pos.z);
        float dummy_label_overall_width = NGUIMath.CalculateRelativeWidgetBounds(this.m_multiLabelObject.transform).size.x;
        float container_margin = dummy_label_overall_width * 0.5f;
        this.m_multiLabelObject.transform.localPosition = new Vector3(container_margin, 0f, -5f);
    }

    /// <summary>
    /// Listeners are attached once, in Start. Each refresh only changes the labels and the tags the
    /// handlers read.
    /// </summary>
    private void Start()
    {
        UIEventListener.Get(this.m_buySingleButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBuySingleButtonClicked);
        UIEventListener.Get(this.m_buyMultiButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnBuyMultiButtonClicked);
        UIEventListener.Get(this.m_closeButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.OnCloseButtonClicked);
    }

    /// <summary>
    /// The reported ID is whatever the last refresh stored, not a value read from the gacha at
    /// click time.
    /// </summary>
    private void OnBuySingleButtonClicked(GameObject param)
    {
        DelegateExtensions.InvokeEvent(GachaConfirmationPanel.OnBuyGachaButtonClicked, new object[]
        {
            this.m_gachaType,
            this.m_buySingleButtonTag
        });
    }

    private void OnBuyMultiButtonClicked(GameObject param)
    {
        DelegateExtensions.InvokeEvent(GachaConfirmationPanel.OnBuyGachaButtonClicked, new object[]
        {
            this.m_gachaType,
            this.m_buyMultiButtonTag
        });
    }

    /// <summary>
    /// Deactivating the object hides the dialog. The object is not destroyed, and its fields and
    /// tags keep their values.
    /// </summary>
    private void OnCloseButtonClicked(GameObject param)
    {
        base.gameObject.SetActive(false);
    }
}
