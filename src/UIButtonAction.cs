// A button that, when clicked while enabled, sends functionName to target (its own object when none).
using UnityEngine;

public class UIButtonAction : MonoBehaviour
{
	[SerializeField] private GameObject target;
	[SerializeField] private string functionName;

	private void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
		{
			(target != null ? target : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
