// The picture of a Facebook friend on the quest map, standing on the furthest level they reached.
using UnityEngine;
using EvbeDor;

/// <summary>
/// Hidden when there is no friend there. The friend's level is shown on the pedestal.
/// </summary>
public class FBProfileHandler : MonoBehaviour
{
	[SerializeField] private UITexture m_picture;
	[SerializeField] private UILabel m_levelLabel;

	public void Init(FacebookFriend friend)
	{
		gameObject.SetActive(friend != null);
		if (friend == null)
		{
			return;
		}
		if (m_picture != null)
		{
			m_picture.mainTexture = Service.Get<ImageService>().DefaultIcon;
		}
		if (m_levelLabel != null)
		{
			m_levelLabel.text = friend.score.ToString();
		}
	}
}
