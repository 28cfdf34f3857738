/*
 * Drives one evolve material card. SetMaterialData loads the card's thumbnail and plays the
 * fade-in clip with a sound. ActivateMove slides the card to m_target, then plays the bounce clip
 * and raises ON_MOVE_END. ON_READY and ON_ANIMATION_END are raised from the parameterless Move and
 * EndAnimation methods. All these events are static, so every card shares the same subscribers.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class UnitEvolveMatAnim : MonoBehaviour 
{
	[SerializeField]
	private UITexture m_portrait;
	
	[SerializeField]
	private Animation m_animation;
	
	[SerializeField]
	private Transform m_target;	
	
	[SerializeField]
	private float m_timeInterval;
	
	// reference to the material data
	private MEvolutionMaterial m_matdata;
	
	public static int m_count;
	public static GalnovoAction ON_ANIMATION_END;
	public static GalnovoAction ON_MOVE_END;
	public static GalnovoAction ON_READY;
	
	public void SetMaterialData(MEvolutionMaterial data,uint itemID)
	{
		if (data!=null)
		{
			var path = "Textures/EvolveMatThumbnails/"+itemID.ToString();
			Texture texture = Resources.Load(path)as Texture;
			
			// for testing purpose
			if (texture==null)
			{
				D.Warn("Missing : "+itemID);
				D.Warn("you have try to load unvalid unit object!!! system force it to load unit object 1");
				itemID=1;
				path = "Textures/UnitThumbNails/"+itemID.ToString();
				texture = Resources.Load(path)as Texture;
			}
			
			m_portrait.SetTexture(texture);
		}
		else
		{
			// A null material shows the empty avatar image.
			var path = "Textures/UnitThumbNails/avatar_empty";
			Texture texture = Resources.Load(path)as Texture;
			m_portrait.SetTexture(texture);
		}
		
		m_animation.TryPlayClip("1_whitealpha_in");
		EvbeDor.Service.Get<SoundService>().Play("SFX_SlotArmor_Mecha_Appear",SoundOpt.None,string.Empty,true);
	}
	
	private IEnumerator StartMoving()
	{
		EvbeDor.Service.Get<SoundService>().Play("SFX_UI_TRANSITION_3",SoundOpt.None,string.Empty,true);
		// The bounce clip, ON_MOVE_END and the evolve sound all wait until the interpolation task
		// is done.
		yield return this.StartTask(GameGUIUtility.LinearInterpolateTransform(transform,m_target.position,m_timeInterval)).UntilDone;
		m_animation.TryPlayClip("2_bounce_in");
		
		if (ON_MOVE_END!=null)ON_MOVE_END.InvokeEvent();
		
		EvbeDor.Service.Get<SoundService>().Play("SFX_CARD_EVOLVE_ANIM",SoundOpt.None,string.Empty,true);
	}
	
	public void ActivateMove()
	{
		this.StartTask(StartMoving());
	}
	
	private void Move()
	{
		if (ON_READY!=null)ON_READY.InvokeEvent();
	}
	
	private void EndAnimation()
	{
		if (ON_ANIMATION_END!=null)ON_ANIMATION_END.InvokeEvent();
	}
}
