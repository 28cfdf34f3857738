// Presents a newly obtained unit: its figure, name and rarity, then an OK button that closes it.
using System.Collections;
using UnityEngine;
using EvbeDor;

/// <summary>
/// The unit's bundle is loaded, its figure put under m_unitParent, and m_animation plays its
/// clip (m_clipName) to the end before the OK button appears. OK closes the popup and runs the
/// finished callback with the unit.
/// </summary>
public class NewUnitAnimationHandler : MonoBehaviour
{
	[SerializeField] private Animation m_animation;
	[SerializeField] private string m_clipName = "new_unit";
	[SerializeField] private Transform m_unitParent;
	[SerializeField] private UILabel m_nameLabel;
	[SerializeField] private UILabel m_rarityLabel;
	[SerializeField] private GameObject[] m_stars;
	[SerializeField] private GameObject m_okButton;

	private Unit m_unit;
	private GalnovoAction m_onFinished;
	private bool m_pressed;

	public void Init(Unit unit, GalnovoAction onNewUnitAnimationFinishedCallback)
	{
		m_unit = unit;
		m_onFinished = onNewUnitAnimationFinishedCallback;
		MUnit meta = unit.getMetaUnit();
		m_nameLabel.text = meta == null ? string.Empty : Text.Get(meta.UnitName);
		int rarity = meta == null ? 0 : meta.RarityTier;
		m_rarityLabel.text = Text.Get("GACHA_RARITY_" + rarity);
		for (int i = 0; i < m_stars.Length; i++)
		{
			m_stars[i].SetActive(i < rarity);
		}
		m_okButton.SetActive(false);
		UIEventListener.Get(m_okButton).onClick += OnOkClicked;
		this.StartTask(ShowFlow());
	}

	private IEnumerator ShowFlow()
	{
		UnitAssetService unitLoader = Service.Get<UnitAssetService>();
		yield return this.StartTask(unitLoader.loadSingleUnitFlow(m_unit.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.NB, false, false)).UntilDone;
		GameGUIUtility.DisplayPrefab(m_unitParent, m_unit, (BH6Constants.GameLayer)m_unitParent.gameObject.layer);
		Service.Get<SoundService>().Play("SFX_Robot_Appear_Gatcha");
		if (m_animation != null)
		{
			yield return m_animation.PlayAnimationToEnd(m_clipName, true, this);
		}
		m_okButton.SetActive(true);
	}

	private void OnOkClicked(GameObject button)
	{
		if (m_pressed)
		{
			return;
		}
		m_pressed = true;
		Service.Get<PopupService>().CloseTopestPopup();
		m_onFinished.InvokeEvent(m_unit);
	}
}
