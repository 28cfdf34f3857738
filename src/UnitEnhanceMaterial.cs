using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using EvbeDor;
using UnityExtensions;

// animates the unit's image and installs it to specified target
public class UnitEnhanceMaterial :MonoBehaviour {

	#region serialized members
	[SerializeField]
	private UITexture m_portrait;
	[SerializeField]
	private Animation m_animation;
	[SerializeField]
	private Transform m_target;
	[SerializeField]
	private float m_timeInterval;
	#endregion

	private Unit m_unitData;

	public static GalnovoAction ON_MOVE_END;

	// may seem redudnatn but i designed this so that it mimics
	// target move
	public void SetUnitData( Unit unitdata ) {

		if(unitdata == null) {
			D.Error("Unit Data is missing.");
			return;
		}

		m_unitData = unitdata; 
		m_portrait.SetTexture( m_unitData.GetIconThumbnailTexture() ); 

		// start the animation
		this.StartTask( PlayAnimation() );
	}

	IEnumerator PlayAnimation() {
        Service.Get<SoundService>().Play("SFX_LEVELUP_CARDFLIP");
		yield return m_animation.PlayAnimationToEnd("1_whitealpha_in", true, this);
	}

	/// <summary>
	/// ON_MOVE_END is raised only after the move over m_timeInterval completes.
	/// UnitEnhanceAnimation_V2 uses it to start the next card.
	/// </summary>
	public IEnumerator StartMoving() {
        Service.Get<SoundService>().Play("SFX_LEVELUP_CARDMOVE");
		yield return this.StartTask( transform.LinearInterpolateTransform(m_target.position, m_timeInterval) ).UntilDone;
		m_animation.TryPlayClip("2_bounce_in");
		if(ON_MOVE_END != null) {
			ON_MOVE_END();
		}
	}


	void Move() {

	}

	void EndAnimation() {

	}

}
