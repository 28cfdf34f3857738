/*
 * Shows a unit portrait whose ring fills with the skill charge of the PlayerCard it is parented
 * under. The static factories instantiate the avatar_container prefab, and SetPortrait picks the
 * frame, icon and glow sprites by tile type. Each frame, Update looks up the skill and
 * SetChargeMeter tweens the ring's fillAmount toward the charge percentage. Once a full-charge
 * tween completes, charged is set and the glow, ring and additive tint pulse on a one-second
 * cycle. PlayAvatarAnimation plays a casting animation, and a coroutine swaps in the out animation
 * after the in animation's length.
 */
using UnityEngine;
using System.Collections;
using EvbeDor;
using Holoville.HOTween;

public class AvatarDisplayController : MonoBehaviour {

	public Color[] kPortraitBGColor;

	public Color[] kPortraitBarColor;

	public Tile.TileType portraitType;

	public UIAtlas avatarAtlas;
	/// <summary>
	/// Each sprite-name array is indexed by (int)Tile.TileType, so it needs an entry for every type
	/// value passed to SetPortrait.
	/// </summary>
	public string[] avatarIcon;
	public string[] avatarFrameUnfilled;
	public string[] avatarFrameFilled;

	public string[] avatarGlow;
	
	/// <summary>
	/// For a non-leader, each SetPortrait call multiplies the current localScale by this value, so
	/// two calls give 0.75 × 0.75 = 0.5625 of the starting scale.
	/// </summary>
	public float nonLeaderScale = 0.75f;
	
	public bool IsLeader;

    private UISpriteAnimation avatarCastingAnimation;
	private UISprite	portraitBG;
	private UISprite	portraitBorder;
	private UIFilledSprite	portraitBorderOverlay;
	private UISprite	portraitIcon;
	private UISprite	portraitGlow;
    private Material	additiveMat;

	private SkillBase		skill;
	private PlayerCard		playerCard;
	
	/// <summary>
	/// Holds the last charge percentage applied to the ring. SetChargeMeter only starts a tween
	/// when the skill reports a different value.
	/// </summary>
	private float			skillFillValue;

	private Tweener			meterTweener;

	private Sequence		glowSequence;
	private Sequence		glowSequence2;
	private Sequence		whiteOutSequence;

	/// <summary>
	/// Set only through SetGlowActive. When true, Update pulses the glow instead of hiding it.
	/// </summary>
	private bool			charged;

    //Sequence
    private float duration = .5f;
    /// <summary>
    /// Ping-pong state for the pulse: reversed picks the direction, and startTime marks when the
    /// current half-cycle began.
    /// </summary>
    bool reversed = false;
    private float startTime;
    
    
    public static AvatarDisplayController InstantiateAvatar(Tile.TileType type) 
	{
		// Only the type is stored here; no sprites are assigned, unlike the other two overloads.
		GameObject avatarGO = Instantiate(Resources.Load("Puzzle/avatar_container")) as GameObject;
		AvatarDisplayController avatar = avatarGO.GetComponent<AvatarDisplayController>();
		avatar.portraitType = type;

		return avatar;
	}

	public static AvatarDisplayController InstantiateAvatar(int unitId, Tile.TileType type, bool isLeader = false) 
	{
		GameObject avatarGO = Instantiate(Resources.Load("Puzzle/avatar_container")) as GameObject;
		AvatarDisplayController avatar = avatarGO.GetComponent<AvatarDisplayController>();
		avatar.SetPortrait(unitId, type, isLeader);

		return avatar;
	}

	public static AvatarDisplayController InstantiateAvatar(Unit unit, Tile.TileType type, bool isLeader = false) 
	{
        GameObject avatarGO = Instantiate(Resources.Load("Puzzle/avatar_container")) as GameObject;
		AvatarDisplayController avatar = avatarGO.GetComponent<AvatarDisplayController>();
       
        
		avatar.SetPortrait(unit, type, isLeader);

		return avatar;
	}

	void Awake () {

		// Each Find expects the named child to exist in the prefab; if it is missing, GetComponent
		// is called on null and throws.
		portraitBG = transform.Find("bg").GetComponent<UISprite>();
		portraitBorder = transform.Find("skill_bg").GetComponent<UISprite>();
		portraitBorderOverlay = transform.Find("skill_fg").GetComponent<UIFilledSprite>();
		portraitIcon = transform.Find("icon").GetComponent<UISprite>();
		portraitGlow = transform.Find("bg_glow").GetComponent<UISprite>();
		// The glow starts fully transparent until a charged pulse sets its alpha.
		portraitGlow.color = new Color(1f, 1f, 1f, 0f);

        avatarCastingAnimation = this.transform.Find("avatarCasting").GetComponent<UISpriteAnimation>();


	}
	
	void Start () {
		startTime = Time.time;
	}
	
	void Update () {
		
		// The PlayerCard is searched for on the parent until one is found, since the avatar may be
		// parented after Awake. After that, the skill is looked up again every frame.
		if (playerCard == null) {
			if (transform.parent != null)
				playerCard = transform.parent.GetComponent<PlayerCard>();
			if (playerCard != null)
				skill = GetNonLeaderSkillBase();
		} else {
			skill = GetNonLeaderSkillBase();
		}
		
		SetChargeMeter();

		
		//Sequence
        float t = 0;
        float elapsedTime = Time.time - startTime;
		
       // t rises from 0 to 1 over duration, then falls back to 0, and the timer restarts at each
       // end. With duration 0.5, a point 0.25 s into the rising half gives t = 0.5, and a full
       // pulse takes 1 s. Lerp clamps its fraction, so a late frame still reaches the end value
       // and flips direction.
       if (reversed) {
            t = Mathf.Lerp(1f, 0f, elapsedTime / duration);
            if (t <= 0) {
                reversed = false;
                startTime = Time.time;
            }
        } else {
 			t = Mathf.Lerp(0f, 1.0f, elapsedTime / duration);
            if (t >= 1f) {
                reversed = true;
                startTime = Time.time;
            }
        }
		
        // While charged, the glow, the ring and the additive tint pulse with t, and the tint peaks
        // at 0.4 alpha. When not charged, the tint and glow are cleared and the ring is opaque.
        if (charged) {
			if (additiveMat) additiveMat.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.4f * t));
			if (portraitGlow) portraitGlow.color = new Color(1f, 1f, 1f, t);
			if (portraitBorderOverlay) portraitBorderOverlay.color = new Color(1f, 1f, 1f, t);
        } else {
            if (additiveMat) additiveMat.SetColor("_TintColor", new Color(1f, 1f, 1f, 0));
            if (portraitGlow) portraitGlow.color = new Color(1f, 1f, 1f, 0f);
            if (portraitBorderOverlay) portraitBorderOverlay.color = new Color(1f, 1f, 1f, 1f);
        }
	}

	public void SetPortrait(Unit unit, Tile.TileType type, bool isLeader) {
		IsLeader = isLeader;
		
		// The thumbnail is assigned first, which also caches the additive material that Update
		// tints.
		SetCircleThumbnail(unit);
		
		int myType = (int)type;
		if (portraitBorder != null)
			portraitBorder.spriteName = avatarFrameUnfilled[myType];
		if (portraitBorderOverlay != null)
			portraitBorderOverlay.spriteName = avatarFrameFilled[myType];
		if (portraitIcon != null)
		{
			portraitIcon.spriteName = avatarIcon[myType];
			portraitIcon.MakePixelPerfect();   
		}
		if (portraitGlow != null)
		{
			portraitGlow.spriteName = avatarGlow[myType];
			// Resets to uncharged. The glow only comes back after SetChargeMeter completes a
			// full-charge tween.
			SetGlowActive(false);
		}
		
		if (!IsLeader) {
			transform.localScale = transform.localScale * nonLeaderScale;
		}
	}   

    public void SetPortrait(int unitId, Tile.TileType type, bool isLeader) {
        IsLeader = isLeader;
        
        
        UISprite portraitSprite = transform.Find("unit").GetComponent<UISprite>();
        // D4 pads the ID to at least four digits: 7 becomes 0007, while 12345 stays 12345.
        portraitSprite.spriteName = unitId.ToString("D4");
        
        int myType = (int)type;
        if (portraitBorder != null)
            portraitBorder.spriteName = avatarFrameUnfilled[myType];
        if (portraitBorderOverlay != null)
            portraitBorderOverlay.spriteName = avatarFrameFilled[myType];
        if (portraitIcon != null)
        {
            portraitIcon.spriteName = avatarIcon[myType];
            portraitIcon.MakePixelPerfect();   
        }
        if (portraitGlow != null)
        {
            portraitGlow.spriteName = avatarGlow[myType];
            SetGlowActive(false);
        }
        
        if (!IsLeader) {
            transform.localScale = transform.localScale * nonLeaderScale;
        }
    }



	/// <summary>
	/// Sets the ring straight to the current charge with no tween and records it in skillFillValue,
	/// so SetChargeMeter does not animate that same value again.
	/// </summary>
	public void SetSkill() {
		if (transform.parent != null) {
			playerCard = transform.parent.GetComponent<PlayerCard>();
			if (playerCard != null) {
				skill = GetNonLeaderSkillBase();
				if (skill != null)
				{
					skillFillValue = skill.SkillChargePercentage();
					portraitBorderOverlay.fillAmount = skillFillValue;
				}
			}
		}
	}
	
	private void SetChargeMeter() {
		if (playerCard != null && skill != null) {
			if (skillFillValue != skill.SkillChargePercentage()) {
				skillFillValue = skill.SkillChargePercentage();

				// Killing the running tween first keeps two tweens from writing fillAmount at the
				// same time.
				if (meterTweener != null) meterTweener.Kill();
				// At full charge, the glow turns on only when the half-second fill tween finishes,
				// through OnCompleteTweenShowGlow. Below full charge, the glow turns off at once.
				// For example, a change from 0.6 to 1.0 animates the ring for 0.5 s and then
				// starts the pulse.
				if (skillFillValue >= 1f) {
					meterTweener = HOTween.To(portraitBorderOverlay, 0.5f, new TweenParms()
					                          .Prop("fillAmount", new PlugFloat(skillFillValue, EaseType.EaseOutQuart))
					                          .OnComplete(OnCompleteTweenShowGlow)
					                          );
				} else {
					meterTweener = HOTween.To(portraitBorderOverlay, 0.5f, new TweenParms()
					                          .Prop("fillAmount", new PlugFloat(skillFillValue, EaseType.EaseOutQuart))
					                          );
					SetGlowActive(false);
				}				
			}
		}
	}

	private void OnCompleteTweenShowGlow() {
		SetGlowActive(true);
	}
	
	private void SetGlowActive(bool isActive) {
		charged = isActive;
	}

	/// <summary>
	/// Returns the last SkillBase on the PlayerCard whose master skill is set and whose ID lies
	/// outside 10000 to 19999. Given IDs 10005 and 30001, it returns the 30001 skill; if no skill
	/// qualifies, it returns null.
	/// </summary>
	private SkillBase GetNonLeaderSkillBase() {
		SkillBase[] allSkills = playerCard.GetComponents<SkillBase>();
		SkillBase skill = null;

		foreach (SkillBase s in allSkills) {
			if (s.MUnitMasterSkill != null)
			{
				if (10000u <= s.MUnitMasterSkill.ID && s.MUnitMasterSkill.ID < 20000u)
				{
					continue;
				}
					skill = s;
			}
		}

		return skill;
	}
	
	public void PlayAvatarAnimation(string animationPrefixIn, string animationPrefixOut, float delayAtLastFrameBeforeStartingOutAnimation = 0)
	{
		Service.Get<SoundService>().Play("SFX_BotSkillActivate", SoundOpt.None, string.Empty, true, 1f, 1f, 128, 0f, false);

		avatarCastingAnimation.namePrefix = animationPrefixIn;
        avatarCastingAnimation.gameObject.SetActive (true);
		avatarCastingAnimation.Reset();

		// The out animation waits for the in animation's frame count divided by its frames per
		// second, plus the extra hold at the last frame.
		float delay = avatarCastingAnimation.frames / avatarCastingAnimation.framesPerSecond;

		StartCoroutine(StartAvatarOutAnimation(delay + delayAtLastFrameBeforeStartingOutAnimation, animationPrefixOut));
	}
	
	public void StopAvatarAnimation()
	{
		avatarCastingAnimation.gameObject.SetActive(false);
	}
	
	IEnumerator StartAvatarOutAnimation(float delay, string animationPrefixOut)
	{		
		yield return new WaitForSeconds(delay);

		Service.Get<SoundService>().Play("SFX_End_Skill", SoundOpt.None, string.Empty, true, 1f, 1f, 128, 0f, false);

		// Changing the prefix and resetting restarts the sprite animation on the out frames.
		avatarCastingAnimation.namePrefix = animationPrefixOut;
		avatarCastingAnimation.Reset();
	}
	
	public void SetCircleThumbnail(Unit unit) {
		Texture circleThumbnail = unit.getMetaUnit().GetCircleThumbnail();
		if (circleThumbnail)
		{
			// Only the first MeshRenderer found in the children is updated.
			MeshRenderer mesh = this.GetComponentInChildren<MeshRenderer>();
			if (mesh != null)
			{
				// Reading materials gives this renderer its own material instances, so the texture
				// and tint changes below do not affect the shared assets.
				Material[] mats = mesh.materials;
				mesh.materials = mats;
				foreach (Material material in mats)
				{
					// Materials are matched by a substring of their name. The additive one is
					// cached so Update can pulse its tint, starting from alpha 0. When the
					// thumbnail is null, none of this runs and additiveMat stays null, which
					// Update's checks skip.
					if (material.name.Contains("avatar_additive"))
					{
						additiveMat = material;
						material.SetTexture("_MainTex", circleThumbnail);
						material.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 0.0f));
					}
					else if (material.name.Contains("avatar_unlit"))
					{
						material.SetTexture("_MainTex", circleThumbnail);	
					}
				}
			}
		}
	}
}
