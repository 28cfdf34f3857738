// The vortex on the quest map that leads to the special events, shown once the tutorial is done.
using UnityEngine;
using EvbeDor;

/// <summary>
/// Registers with TutorialService, which calls InitVortex when the tutorial completes. Pressing
/// the vortex opens the special events, or the no-network popup when offline.
/// </summary>
public class EventsVortexHandler : MonoBehaviour
{
	[SerializeField] private GameObject m_vortex;
	[SerializeField] private Animation m_animation;

	void Start()
	{
		m_vortex.SetActive(false);
		UIEventListener.Get(m_vortex).onClick += OnVortexClicked;
		TutorialService tutorial = Service.Get<TutorialService>();
		tutorial.SetVortexDelegate(this);
		if (tutorial.TutorialComplete)
		{
			InitVortex();
		}
	}

	public void InitVortex()
	{
		m_vortex.SetActive(true);
		if (m_animation != null)
		{
			m_animation.wrapMode = WrapMode.Loop;
			m_animation.Play();
		}
	}

	private void OnVortexClicked(GameObject vortex)
	{
		if (EvbeDorUtilities.IsNetworkNotAvailable())
		{
			Service.Get<PopupService>().ShowNetworkUnAvailable();
			return;
		}
		Service.Get<PopupService>().ShowSpecialEvents();
	}
}
