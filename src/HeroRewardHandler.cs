// Announces a hero the player has unlocked: picture, name and description, closed by OK.
using UnityEngine;
using EvbeDor;

/// <summary>
/// The same popup serves both unlock screens: the first shows m_firstScreen, the second
/// m_secondScreen. The hero is the level_hero row of the Hero number.
/// </summary>
public class HeroRewardHandler : MonoBehaviour
{
	[SerializeField] private GameObject m_firstScreen;
	[SerializeField] private GameObject m_secondScreen;
	[SerializeField] private UITexture m_heroTexture;
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private UILabel m_descriptionLabel;
	[SerializeField] private GameObject m_okButton;

	public void SetHero(uint hero_id, bool isFirstScreen)
	{
		m_firstScreen.SetActive(isFirstScreen);
		m_secondScreen.SetActive(!isFirstScreen);
		MHero hero = GameUtility.GetMetaManager().GetMetaObject(hero_id, GameConstant.TABLE_LEVEL_HERO) as MHero;
		m_nameLabel.text = hero == null ? string.Empty : Text.Get(hero.Name);
		m_descriptionLabel.text = hero == null ? string.Empty : Text.Get(hero.Description);
		m_heroTexture.mainTexture = Resources.Load<Texture>(BH6Constants.BH6_HERO_DIRECTORY + hero_id);
		UIEventListener.Get(m_okButton).onClick += OnOkClicked;
	}

	private void OnOkClicked(GameObject button)
	{
		Service.Get<PopupService>().CloseTopestPopup();
	}
}
