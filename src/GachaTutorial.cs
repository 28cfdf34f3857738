using UnityEngine;

using EvbeDor;

/// <summary>
/// m_location decides whether this drives the gacha scene step or the unit list step.
/// </summary>
public class GachaTutorial : MonoBehaviour 
{
	private enum GachaTutorialLocation
	{
		GachaScene, 
		UnitDisplay,
	}
	
	[SerializeField] private GameObject m_tutorialPanel = null;
	[SerializeField] private GameObject m_premiumPanel = null;
	[SerializeField] private GameObject m_socialPanel = null;
	[SerializeField] private GameObject m_singlePremiumButton = null;
	[SerializeField] private GameObject m_multiPremiumButton = null;
	[SerializeField] private GameObject m_gachaConfirmationPanelCloseButton = null;
	[SerializeField] private GameObject m_premiumPanelArrow = null;
	[SerializeField] private GameObject m_singlePremiumButtonArrow = null;
	
	[SerializeField] private GachaTutorialLocation m_location = GachaTutorialLocation.GachaScene;
	private TutorialService m_service = null;
	
	private void Awake()
	{
		m_service = Service.Get<TutorialService>();
	}
	
	private void Start()
	{
		// we do the check here if the scene loads with this script in it as default
		if (m_location == GachaTutorialLocation.GachaScene) 
		{
			// Everything except the premium path is greyed and loses its collider so it cannot be
			// clicked: the social panel, the multi draw button and the confirmation close button.
			m_premiumPanelArrow.SetActive(true);
			m_socialPanel.GetComponentInChildren<UITexture>().color = Color.gray;
			m_socialPanel.collider.enabled = false;

			var flipButtonBackground = m_multiPremiumButton.transform.FindChild("Background").GetComponent<UISlicedSprite>();
			flipButtonBackground.color = Color.gray;
            m_multiPremiumButton.collider.enabled = false;
			m_gachaConfirmationPanelCloseButton.transform.Find("Background").GetComponent<UISlicedSprite>().color = Color.gray;
			m_gachaConfirmationPanelCloseButton.collider.enabled = false;

			// The single button handler is assigned with =, which replaces any onClick handlers
			// already on that listener. The premium panel handler is added alongside any existing
			// ones.
			UIEventListener.Get(m_premiumPanel).onClick += OnPremiumPanelClicked;
			UIEventListener.Get(m_singlePremiumButton).onClick = OnSinglePremiumButtonClicked;

			Service.Get<PopupService>().ShowHiroPrompt(true);

			// tutorial wants us to report what the final premium currency would be.
			var premiumAmount = GameUtility.GetGamePlayer().premium_currency + 5;

			Service.Get<HUDService>().SetPremiumCurrencyLabel(premiumAmount);
			return;
		}
		
		// do this here because the deactivate happens after the button is pressed
		// in unit display list. We need to wait for the unit summary (detail) to appear
		if(!Service.Get<TutorialService>().HasCompleteGachaTutorial())
		{
			Service.Get<TutorialService>().ForwardProgress();
			Service.Get<TutorialService>().HideDialogue(false, false);
		}
		else 
		{
			this.gameObject.SetActive(false);
		}
	}
	
	private void OnPremiumPanelClicked(GameObject param)
	{
		m_premiumPanelArrow.SetActive(false);
		// Moves the guide arrow from the premium panel to the single draw button, together with
		// one tutorial step.
		EvbeDor.Service.Get<TutorialService>().ForwardProgress();
		
		m_singlePremiumButtonArrow.SetActive(true);
	}

	private void OnSinglePremiumButtonClicked(GameObject param)
	{
		Service.Get<TutorialService>().HideDialogue(true, false);
		m_singlePremiumButtonArrow.SetActive(false);
	}
	
	/// <summary>
	/// NGUI sends OnClick to this object's collider. In the gacha scene it does nothing.
	/// </summary>
	private void OnClick()
	{
		// we want to hide the dialogue box if we are in unit list
		if(m_location == GachaTutorialLocation.UnitDisplay && !Service.Get<TutorialService>().HasCompleteGachaTutorial()) 
		{
			Service.Get<TutorialService>().HideDialogue(true, false);
			this.gameObject.SetActive(false);
		}		
	}
}
