/*
 * Keeps the top HUD in step with the player: level, XP bar, energy bar with a refill countdown,
 * coins and premium currency. Start looks up the widgets by scene path, fills them from the
 * GamePlayer through RefreshHUD, then marks the HUD as initialised. The property setters redraw
 * their widgets whenever a value is assigned. Energy change events from the player update the
 * energy display while the HUD is enabled, and the countdown coroutine refreshes the whole HUD
 * when it runs out. OnPrismPressed opens the shop on in-app purchases, or switches an open shop to
 * them, after several guard checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityExtensions;

public class HUD : MonoBehaviour {

	#region member variable

	private UISlider playerLevelProgressBar;
	private UILabel playerCurrentLevelLabel;
	private UILabel playerLevelProgressLabel;
	private bool showLevelProgressAsPercentage;

	private UISlider playerEnergyBar;
	private UILabel playerEnergyPercentageLabel;

	private UILabel energyCountdownTimerLabel;
	private System.TimeSpan energyTimespanCountdown;
	private int energyTimerHours = 0;
	private int energyTimerMins = 0;
	private int energyTimerSeconds = 0;

	private UILabel playerPremiumCurrencyLabel;
	private UILabel playerCurrencyLabel;
	/// <summary>
	/// False until Start finishes: currency setters write their labels directly before that and
	/// animate afterwards.
	/// </summary>
	private bool m_init = false;

    [SerializeField]
    private UILabel m_hud_title;

    private uint currentCurrencyAmount;
    public uint CurrentCurrencyAmount
    {
        get { return currentCurrencyAmount; }
        set 
        {
            if (m_init)
            {
				string now = playerCurrencyLabel.text.Replace(",", "");
				// The start value is read back from the label with commas removed, so the count
				// animates from what is shown. The new value is reached over 1 s.
				this.StartTask(playerCurrencyLabel.LerpNumber(int.Parse(now, System.Globalization.NumberStyles.Integer | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture), (int)value, 1.0f));
            }
            else
            {
                // #,0 groups thousands, so 1234567 shows as 1,234,567.
                playerCurrencyLabel.text = string.Format("{0:#,0}", value);
            }
            currentCurrencyAmount = value; 
        }
    }

	private int currentPremiumCurrencyAmount;
    public int CurrentPremiumCurrencyAmount
    {
        get { return currentPremiumCurrencyAmount; }
        set 
        {
            if (m_init)
            {
				// Unlike coins, the animation starts from the stored amount, not the label text.
				this.StartTask(playerPremiumCurrencyLabel.LerpNumber(currentPremiumCurrencyAmount, value, 1.0f));
            }
            else
            {
                playerPremiumCurrencyLabel.text = string.Format("{0:#,0}", value);
            }
            currentPremiumCurrencyAmount = value; 
        }
    }
	
	private bool isXPMoving = false;
	private float displayXP;
	
	private int currentXP;
	public int CurrentXP
	{
		get { return currentXP; }
		set 
		{ 
			// Redraws the label and bar right away, using the current xpToNextLevel.
			currentXP = value;
			SetPlayerLevelProgressLabel();
			SetPlayerLevelProgressBar();
		}
	}
	
	private int xpToNextLevel;
	public int XPToNextLevel
	{
		get { return xpToNextLevel; }
		set 
		{
			// Negative values are stored as 0. The widgets only refresh for a positive value, so
			// setting 0 leaves them as they were.
			if(value < 0)
			{
				xpToNextLevel = 0;
			}
			else
			{
				xpToNextLevel = value; 
			}
			if(xpToNextLevel > 0)
			{
				SetPlayerLevelProgressLabel();
				SetPlayerLevelProgressBar();
			}
		}
	}
	
	private int currentLevel;
	public int CurrentLevel
	{
		get { return currentLevel; }
		set 
		{ 
			currentLevel = value;
			SetPlayerCurrentLevelLabel();
		}
	}
	
	private int currentEnergy;
	public int CurrentEnergy
	{
		get { return currentEnergy; }
		set
		{
			currentEnergy = value;
			SetEnergyBar();
			SetEnergyLabel();
		}
	}
	
	private int maxEnergy;
	public int MaxEnergy
	{
		get { return maxEnergy; }
		set 
		{ 
			maxEnergy = value; 
			SetEnergyBar();
			SetEnergyLabel();
		}
	}
	
	#endregion
	
	void OnEnable()
	{
		GamePlayer gp = GameUtility.GetGamePlayer();
		if (gp == null)
		{
			return;
		}
		// Paired with OnDisable, so energy change events only reach an enabled HUD. If no player
		// exists yet, nothing is subscribed.
		gp.OnEnergyAmountChanged += RefreshEnergy;
	}
	
	void OnDisable()
	{
		GamePlayer gp = GameUtility.GetGamePlayer();
		if (gp == null)
		{
			return;
		}
		gp.OnEnergyAmountChanged -= RefreshEnergy;
	}
	
	// Use this for initialization
	void Start () 
	{
		// The objects are found by path and must be active at Start, since GameObject.Find skips
		// inactive ones.
		playerLevelProgressBar = GameObject.Find("TopHUD/PlayerLevel/Progress Bar").GetComponent<UISlider>();
		playerCurrentLevelLabel = GameObject.Find("TopHUD/PlayerLevel/PlayerCurrentLevelLabel").GetComponent<UILabel>();
		UIEventListener.Get(GameObject.Find("TopHUD/PlayerLevel/Progress Bar")).onClick += OnPlayerLevelProgressBarPressed;

		playerEnergyBar = GameObject.Find("TopHUD/EnergyLevel/Energy Bar").GetComponent<UISlider>();
		playerEnergyPercentageLabel = GameObject.Find("TopHUD/EnergyLevel/Energy Bar/EnergyLabel").GetComponent<UILabel>();
		
		energyCountdownTimerLabel = GameObject.Find("TopHUD/EnergyLevel/EnergyTimer").GetComponent<UILabel>();
		energyCountdownTimerLabel.text = string.Empty;
		
		playerPremiumCurrencyLabel = GameObject.Find("TopHUD/Diamond/DiamondCurrentLabel").GetComponent<UILabel>();
		playerCurrencyLabel = GameObject.Find("TopHUD/Coins/CoinsCurrentLabel").GetComponent<UILabel>();
		
		showLevelProgressAsPercentage = false;
		
		// RefreshHUD runs before m_init is set, so the first currency values are written directly
		// instead of animated.
		RefreshHUD();
		Init();
        m_init = true;
	}

	private void Init()
	{
		this.displayXP = this.CurrentXP;
		// displayXP holds the starting point for the eased bar; with no XP requirement the bar is
		// empty.
		this.playerLevelProgressBar.sliderValue = this.xpToNextLevel == 0 ? 0.0f : (this.displayXP / this.xpToNextLevel);
	}

	public void RefreshEnergy(GamePlayer gameplayer)
	{
		
		if (gameplayer == null)
		{
			return;
		}

		CurrentEnergy = gameplayer.GetEnergy();
	}

	public void RefreshHUD()
	{
		GamePlayer gameplayer = GameUtility.GetGamePlayer ();
		if (gameplayer == null)
		{
			return;
		}

		// The limits are set as fields, bypassing their setters. The level and energy widgets are
		// then redrawn once, by the CurrentXP and CurrentEnergy setters that follow, with the new
		// limits.
		xpToNextLevel = gameplayer.getMetaPlayerLevel(gameplayer.level).xp_to_next_level;
		CurrentXP = gameplayer.exp;
		CurrentLevel = gameplayer.level;
		
		maxEnergy = gameplayer.GetMaxEnergy();
		RefreshEnergy(gameplayer);
		// The countdown runs only while energy is below max. Time left is fill time minus time
		// since the last save: a 300 s fill saved 120 s ago gives 180 s, shown as 3:00.
		if (maxEnergy > currentEnergy) {
			double energyLastUpdate = gameplayer.GetEnergyLastSaveTime ();
			double currentTime = EvbeDor.EvbeDorUtilities.GetCurrentTime ();
			double elapse = currentTime - energyLastUpdate;
			double fillTime = gameplayer.GetEnergyFillTime ();
			double restTime = fillTime - elapse;
			SetEnergyCountdownTime (restTime);
		}
		CurrentPremiumCurrencyAmount = gameplayer.premium_currency;
		CurrentCurrencyAmount = (uint)gameplayer.GetCoins();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	private void OnPlayerLevelProgressBarPressed(GameObject gameObject)
	{
		// Switches the level label between the percentage and current/required forms.
		this.showLevelProgressAsPercentage = !this.showLevelProgressAsPercentage;
		SetPlayerLevelProgressLabel();
	}
	
	private IEnumerator SetPlayerLevelProgressBarEase()
	{
		this.isXPMoving = true;
		
		float speed = this.xpToNextLevel; 
		
		while(this.displayXP != this.currentXP)
		{
			
			this.playerLevelProgressBar.sliderValue = (this.displayXP / this.xpToNextLevel);
			if(this.displayXP < this.currentXP)
			{
				this.displayXP += speed * Time.deltaTime;
			}
			else
			{
				this.displayXP = this.currentXP;
			}
			
			yield return null;
		}
		this.isXPMoving = false;
	}
	
	private void SetPlayerLevelProgressLabel()
	{
		if(this.playerLevelProgressLabel)
		{		
			if(this.showLevelProgressAsPercentage)
			{
				// For example, 30 of 120 XP gives 25%.
				this.playerLevelProgressLabel.text = ((float)this.currentXP / this.xpToNextLevel * 100).ToString("#") + "%";
			}
			else
			{
				this.playerLevelProgressLabel.text = currentXP.ToString() + "/" + xpToNextLevel.ToString();
			}
		}	
	}
	
	private void SetPlayerLevelProgressBar()
	{
		// A requirement of 0 shows an empty bar instead of dividing by zero.
		if(this.xpToNextLevel == 0)
		{
			this.playerLevelProgressBar.sliderValue = 0.0f;
		}
		else
		{
			this.playerLevelProgressBar.sliderValue = (float)this.currentXP / this.xpToNextLevel;
		}
	}
	
	private void SetPlayerCurrentLevelLabel()
	{
		this.playerCurrentLevelLabel.text = this.CurrentLevel.ToString();
		// Levels up to 99 use label scale 33; 100 and above use the smaller 28.
		if(this.CurrentLevel <= 99)
		{
			this.playerCurrentLevelLabel.transform.localScale = new Vector3(33.0f, 33.0f, 1.0f);
		}
		else
		{
			this.playerCurrentLevelLabel.transform.localScale = new Vector3(28.0f, 28.0f, 1.0f);
		}
	}
	
	private void SetEnergyBar()
	{
		// For example, 30 of 50 energy fills 0.6 of the bar.
		this.playerEnergyBar.sliderValue = (float)this.CurrentEnergy / this.MaxEnergy;	
	}
	
	private void SetEnergyLabel()
	{
		this.playerEnergyPercentageLabel.text = this.CurrentEnergy.ToString() + "/" + this.MaxEnergy.ToString();
	}
	
	private void SetEnergyTimerLabel()
	{
		if(this.CurrentEnergy == this.MaxEnergy)
		{
			this.energyCountdownTimerLabel.text = string.Empty;
		}
		else
		{
			// Minutes and Seconds are components of the span, so 185 s shows as 3:05 and whole
			// hours are not displayed.
			this.energyCountdownTimerLabel.text = string.Format("{0:D1}:{1:D2}", this.energyTimespanCountdown.Minutes, this.energyTimespanCountdown.Seconds);
		}
	}

	
	private IEnumerator EnergyTimerCountdownCoroutine()
	{
		this.SetEnergyTimerLabel();
		// The label is updated now and after each second. A start of 2.5 s ticks to 1.5, 0.5 and
		// -0.5, ending after three seconds; RefreshHUD then starts the next countdown if energy is
		// still below max.
		while(this.energyTimespanCountdown > System.TimeSpan.FromSeconds(0))
		{
			yield return new WaitForSeconds(1.0f);
			this.energyTimespanCountdown -= System.TimeSpan.FromSeconds(1);
			this.SetEnergyTimerLabel();
		}
        RefreshHUD();
	}

    public void SetTitle(string _title)
    {
        if (m_hud_title != null)
        {
            m_hud_title.text = _title;
        }
    }
    
    #region Public Methods

	public void SetEnergyCountdownTime(double seconds)
	{
		// Stop and start both use the method name, because Unity's string StopCoroutine only stops
		// coroutines started by name; this keeps one countdown running at a time.
		this.StopCoroutine("EnergyTimerCountdownCoroutine");
		this.energyTimespanCountdown = System.TimeSpan.FromSeconds(seconds);
		this.StartCoroutine("EnergyTimerCountdownCoroutine");
	}
	
	private static GalnovoAction xf;
	public void OnPrismPressed()
	{
        // The checks run in order: network, a running tutorial, then whether the store allows
        // purchases. Each failure ends the press; the last one shows an error popup whose OK
        // button closes the top popup.
        if (EvbeDor.EvbeDorUtilities.IsNetworkNotAvailable()) {
			EvbeDor.Service.Get<PopupService>().ShowNetworkUnAvailable();
			return;
		}
        TutorialService tut = EvbeDor.Service.Get<TutorialService>();
        if (tut && tut.TutorialStarted)
        {
            return;
        }

        if (!AppstoreManager.CanMakePurchase())
        {
            EvbeDor.Service.Get<PopupService>().ShowGeneralPopup(Text.Get("POPUP_APPSTORE_ERROR_TITLE"), Text.Get("POPUP_APPSTORE_ERROR_DESCRIPTION"), ErrorType.OtherErrors, Text.Get("BUTTON_OK"), new GalnovoAction((o) => 
                {
                    EvbeDor.Service.Get<PopupService>().CloseTopestPopup(false);
                }), string.Empty, null, false);
            return;
        }
			GameObject popup = EvbeDor.Service.Get<PopupService>().GetTopestPopup();
			ShopScene shopscene = null;
			if (popup != null) {
				shopscene = popup.GetComponentInChildren<ShopScene> ();
			}
			// With no shop on top, this opens the IAP-only shop at the HUDHandler's current tab,
			// and does nothing if this object has no HUDHandler. An open shop not already on an
			// IAP page is switched by sending it an IAP button click.
			if (shopscene == null) {
				if (this.GetComponent<HUDHandler> () == null) {
					return;
				}
		    EvbeDor.Service.Get<PopupService>().ShowShopPopup(ShopState.ShopStateIAPOnly, this.GetComponent<HUDHandler>().m_current_tab);
			} else if (shopscene.shopState != ShopState.ShopStateIAP && shopscene.shopState != ShopState.ShopStateIAPOnly) {
				shopscene.OnShopItemClicked (new object[1]{ ShopItemObjectType.ShopButtonIAP });
			}
    }
    
    #endregion
}
