// Keeps a camera on a bone of an animated model (the hero's skill and victory shots).
using UnityEngine;

/// <summary>
/// With a target bone, the object takes the bone's position and rotation after every frame's
/// animation; SetTargetBone(null) leaves it where it is.
/// </summary>
public class FollowBone : MonoBehaviour
{
	private Transform m_bone;

	public void SetTargetBone(Transform bone)
	{
		m_bone = bone;
		LateUpdate();
	}

	void LateUpdate()
	{
		if (m_bone != null)
		{
			transform.position = m_bone.position;
			transform.rotation = m_bone.rotation * Quaternion.Euler(0f, -90f, 0f);
		}
	}
}
