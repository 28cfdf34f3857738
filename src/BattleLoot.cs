// A pick-up an enemy dropped: which master_loot_list row it is and which mob dropped it.
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// MoveLootToObject flies it to a HUD counter; the callback gets this BattleLoot as parms[0].
/// </summary>
public class BattleLoot : MonoBehaviour
{
	public MMasterLoot Loot;
	public uint unitIdThatDropped;
	public float flyTime = 0.75f;

	public void MoveLootToObject(GameObject target, TweenDelegate.TweenCallbackWParms onArrived)
	{
		HOTween.To(transform, flyTime, new TweenParms().Prop("position", target.transform.position)
			.Ease(EaseType.EaseInCubic).OnComplete(onArrived, this));
	}
}
