/*
 * Acts as a HUD tab button that reports clicks and shows a selected or unselected look. All
 * buttons share the static m_onClickCallback, so one handler receives every click with the tab
 * type as its argument. SetSelectedState recolors the label and picks the sprite "<tab>_selected"
 * or "<tab>_unselected".
 */
using UnityEngine;
using UnityExtensions;

public class SingleHUDButton : MonoBehaviour {
	
	public HUDHandler.HUDTabs m_buttonType = HUDHandler.HUDTabs.FightTab;

	public static GalnovoAction m_onClickCallback;
	
	[SerializeField]
	private UILabel m_label;
	
	// indicate whether the button is being selected.
	private bool isSelected = false;
	
	// Use this for initialization
	void Start() {
	}
	
	void OnClick() {
		m_onClickCallback.InvokeEvent(m_buttonType);
	}

	public void SetSelectedState(bool value) {
		string status = string.Empty;
		if(value) {
			m_label.color = new Color32(39,63,86,255);
			status = "selected";
		}
		else {
            m_label.color = Color.white;
			status = "unselected";
		}

		// For example, a TeamTab set to selected uses "team_selected"; a tab type not listed here
		// keeps its current normal sprite.
		if(m_buttonType == HUDHandler.HUDTabs.FightTab) {
			gameObject.GetComponent<UIImageButton>().normalSprite = "fight_" + status;
		}
		else if(m_buttonType == HUDHandler.HUDTabs.TeamTab) {
			gameObject.GetComponent<UIImageButton>().normalSprite = "team_" + status;
		}
		else if(m_buttonType == HUDHandler.HUDTabs.ShopTab) {
			gameObject.GetComponent<UIImageButton>().normalSprite = "shop_" + status;
		}
		else if(m_buttonType == HUDHandler.HUDTabs.BuildTab) {
			gameObject.GetComponent<UIImageButton>().normalSprite = "build_" + status;
		}
		else if(m_buttonType == HUDHandler.HUDTabs.SocialTab) {
			gameObject.GetComponent<UIImageButton>().normalSprite = "social_" + status;
		}
		else if(m_buttonType == HUDHandler.HUDTabs.InfoTab) {
			gameObject.GetComponent<UIImageButton>().normalSprite = "info_" + status;
		}

		// Copies the chosen name onto the target sprite so it is displayed, then resizes it to the
		// sprite's pixel size.
		gameObject.GetComponent<UIImageButton>().target.spriteName = gameObject.GetComponent<UIImageButton>().normalSprite;
		gameObject.GetComponent<UIImageButton>().target.MakePixelPerfect();
	}
}
