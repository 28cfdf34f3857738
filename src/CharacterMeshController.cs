/*
 * Drives the on-screen hero model. It spawns hero prefabs from Resources and treats one selected
 * hero's Animator as the main character. Each frame it reads that Animator's base-layer state to
 * snap the model to a stored transform and render layer, aim the skill camera at a tagged bone,
 * and restore the idle pose just before a one-shot clip ends. Public Start and Trigger methods
 * push the Animator into states that Update then reacts to. Victory and level-up scenes borrow a
 * fixed hero's model as a separate active Animator, which takes priority in Update until it
 * reaches the Limbo state.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeDor;

public class CharacterMeshController : MonoBehaviour
{
	public Transform dropPointFacialAnimation;
	public Transform dropPointSkillAnimation;
	public Transform dropPointEntryAnimation;
	public Camera skillCamera;

	private int layerFacialAnim;
	private int layerSkillAnim;
	private int layerEntryAnim;

	/// <summary>
	/// Base-layer state hashes of the selected character from this and the previous Update. A
	/// change between them is what applies a stored MeshState. Neither is updated while
	/// activeAnimator is set.
	/// </summary>
	private int currentState;
	private int previousState;

	private Transform cameraBone;
	/// <summary>
	/// Set once the victory loop sound has started, so Update starts it only on entering
	/// OnWin.WaitForInput and not every frame.
	/// </summary>
	private bool m_isInWaitForInputState;

	// Face animator states
	private int hashStateFaceIdle = Animator.StringToHash("Face.Idle");

	// Body animator states
	private int hashStateBodyCute1 = Animator.StringToHash("Body.Cute1");
	private int hashStateBodyCute2 = Animator.StringToHash("Body.Cute2");
	private int hashStateBodyPower1 = Animator.StringToHash("Body.Power1");
	private int hashStateBodyPower2 = Animator.StringToHash("Body.Power2");
	private int hashStateBodySuper = Animator.StringToHash("Body.Super");
	private int hashStateWinEntry = Animator.StringToHash ("OnWin.Entry");
	private int hashStateWinLoop = Animator.StringToHash ("OnWin.WaitForInput");
	private int hashStateWinExit = Animator.StringToHash ("OnWin.Exit");
	private int hashStateLoseExit = Animator.StringToHash ("OnLose.Exit");
	private int hashStateEntryRun = Animator.StringToHash ("Entry.Run");

	// Face Breaker trigger
	private float timeToBreaker = 10f;

	public int triggerStartRun = Animator.StringToHash ("StartRun");
	/// <summary>
	/// Listed with the one-shot states in Update whose last frame restores the idle pose.
	/// </summary>
	public int hashStateEntryEndOfRun = Animator.StringToHash("Entry.EndOfRun");

	public Hero defaultModelToLoad = Hero.Hiro;

	//Calaca State components
	private Animator calacaAnimator;
	private Transform calacaCameraBone;
	private bool calacaFullAnimating;

	// prefab path for hero and villians
	string[] prefabPath = new string[] { 
		string.Empty, 
		"Models/HiroBaymaxComplete", 
		string.Empty, 
		"Models/FredComplete", 
		"Models/GogoComplete", 
		string.Empty,
		"Models/BaymaxV1" // Vinyl Baymax
	};

	/// <summary>
	/// Indexed by the integer value of Hero, parallel to prefabPath. An entry stays null until
	/// LoadHeroAnimator spawns that hero, and the instance is reused after that.
	/// </summary>
	Animator[] heroAnimators = new Animator[]{null, null, null, null, null, null, null};

	Transform[] heroCameraBones = new Transform[]{null, null, null, null, null, null, null};

	/// <summary>
	/// Maps an Animator state hash to the pose and layer the model takes when that state begins.
	/// All body and win states share the same skillMeshState value.
	/// </summary>
	Dictionary<int, MeshState> meshStateDict = new Dictionary<int, MeshState>();

	/*UNITY CALL BACKS*/
	void Awake() {

		// Hiro and Fred are preloaded hidden because the victory and level-up scenes always use
		// their models, whichever hero is selected.
		LoadHeroAnimator(Hero.Hiro, false);
		LoadHeroAnimator(Hero.Fred, false);

		uint loadHero = (uint)defaultModelToLoad;

		// The hero saved in QuestStatus wins over defaultModelToLoad only when a player exists and
		// has tutorialStep other than 0.
		if(GameUtility.GetGamePlayer() != null) { 
			if (GameUtility.GetGamePlayer().tutorialStep != 0) {
				loadHero = QuestStatus.m_currenthID.GetValue();
			}
		}

		layerFacialAnim = LayerMask.NameToLayer("RenderTextureCamera");
		layerSkillAnim = LayerMask.NameToLayer("3DChar");
		layerEntryAnim = LayerMask.NameToLayer("Default");

		selectedHero = (Hero)loadHero;

		// For Hiro or Fred this reuses the preloaded instance and only reactivates it.
		LoadHeroAnimator((Hero)loadHero);
		characterAnimator = heroAnimators[(int)loadHero];

		cameraBone = heroCameraBones[(int)loadHero];

		// The freshly spawned model's own transform becomes the idle pose, so returning to
		// Face.Idle puts the model back where it was spawned, on the render-texture layer.
		meshStateDict [hashStateFaceIdle] = new MeshState (
			characterAnimator.transform.position, 
			characterAnimator.transform.localScale, 
			characterAnimator.transform.rotation,
			LayerMask.NameToLayer("RenderTextureCamera"));

		skillMeshState = new MeshState (
			dropPointSkillAnimation.transform.position,
			dropPointSkillAnimation.transform.localScale,
			dropPointSkillAnimation.transform.rotation,
			LayerMask.NameToLayer("3DChar"));
		meshStateDict [hashStateBodyCute1] = skillMeshState;
		meshStateDict [hashStateBodyCute2] = skillMeshState;
		meshStateDict [hashStateBodyPower1] = skillMeshState;
		meshStateDict [hashStateBodyPower2] = skillMeshState;
		meshStateDict [hashStateBodySuper] = skillMeshState;
		meshStateDict [hashStateWinEntry] = skillMeshState;
		meshStateDict [hashStateWinExit] = skillMeshState;
		meshStateDict [hashStateWinLoop] = skillMeshState;

		// skillCamera must carry a FollowBone component; the victory, level-up, defeat and revive
		// methods call into it without a null check.
		followBone = skillCamera.GetComponent<FollowBone>();
	}

	// Use this for initialization
	void Start () {	
	}

	private Hero selectedHero;
	private FollowBone followBone;
	MeshState skillMeshState;
	private Animator onWinAnimator;
	private Animator characterAnimator;
	// Update is called once per frame
	void Update ()
	{
		// While the ultimate model plays Base.Ultimate, the skill camera copies its tagged bone,
		// turned -90 degrees about Y, as the selected hero's camera does below.
		if (calacaAnimator != null) {
			AnimatorStateInfo calacaStateInfo = calacaAnimator.GetCurrentAnimatorStateInfo (0);
			if (calacaStateInfo.nameHash == Animator.StringToHash("Base.Ultimate")) {
				skillCamera.transform.position = calacaCameraBone.position;
				skillCamera.transform.rotation = calacaCameraBone.rotation*Quaternion.Euler(0f, -90f, 0f);
			} else {
				calacaFullAnimating = false;
			}
		}
		// A borrowed hero animation takes priority, and the selected character's state tracking
		// and idle countdown pause until it ends.
		if (activeAnimator != null) {
			AnimatorStateInfo stateInfo = activeAnimator.GetCurrentAnimatorStateInfo (0);
			// The loop sound starts on the first frame of OnWin.WaitForInput, and stopping it is
			// requested on every frame outside that state.
			if (!m_isInWaitForInputState && stateInfo.nameHash == hashStateWinLoop) {
				EvbeDor.Service.Get<SoundService>().Play("SFX_Victory_Loop", SoundOpt.Loop, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
				m_isInWaitForInputState = true;
			} else if (stateInfo.nameHash != hashStateWinLoop) {
				EvbeDor.Service.Get<SoundService>().Stop("SFX_Victory_Loop");
				m_isInWaitForInputState = false;
			}
			// Limbo marks the end of a borrowed animation. The camera is released and the model is
			// reset to Face.Idle. If the borrowed model is the selected one (Hiro selected), its
			// idle pose is restored; otherwise it is hidden.
			if (stateInfo.nameHash == Animator.StringToHash("Base.Limbo")) {
				followBone.SetTargetBone(null);
				activeAnimator.Play(hashStateFaceIdle);
				
				if(activeAnimator == characterAnimator) {
					meshStateDict[hashStateFaceIdle].SetMeshToState(activeAnimator.transform);
				} else {
					activeAnimator.gameObject.SetActive(false);
				}
				activeAnimator = null;
			}
		} else if (characterAnimator != null)
		{
			previousState = currentState;

			AnimatorStateInfo stateInfo = characterAnimator.GetCurrentAnimatorStateInfo (0);
			currentState = stateInfo.nameHash;

			// The pose is applied only on the frame the state changes, so states missing from
			// meshStateDict keep whatever transform they had.
			if (previousState != currentState) {
				if(meshStateDict.ContainsKey(currentState)) {
					meshStateDict[currentState].SetMeshToState(characterAnimator.transform);
				}
			}
			
			// Skill and win states frame the model through its SkillCamera-tagged bone, re-read
			// every frame so the camera follows the animated bone.
			if( currentState == hashStateBodyCute1 || currentState == hashStateBodyCute2 || currentState == hashStateBodyPower1 || currentState == hashStateBodyPower2 || currentState == hashStateBodySuper ||
			    currentState == hashStateWinEntry || currentState == hashStateWinExit || currentState == hashStateWinLoop ) {
				skillCamera.transform.position = cameraBone.position;
				skillCamera.transform.rotation = cameraBone.rotation * Quaternion.Euler(0f, -90f, 0f);
			}

			if( currentState == hashStateBodyCute1 || currentState == hashStateBodyCute2 || currentState == hashStateBodyPower1 || currentState == hashStateBodyPower2 || currentState == hashStateBodySuper ||
			    currentState == hashStateWinExit || currentState == hashStateLoseExit || currentState == hashStateWinLoop || currentState == hashStateEntryEndOfRun ) {

				// Seconds left in the current loop: with length 2 and normalizedTime 0.9, this
				// gives 2 × 0.1 = 0.2. The idle pose is restored once less than one frame remains,
				// so the model is already in place when the Animator returns to idle.
				float timeRemaining = stateInfo.length * (1f - Mathf.Repeat(stateInfo.normalizedTime, 1f));

				if(timeRemaining < Time.deltaTime) {
					meshStateDict[hashStateFaceIdle].SetMeshToState(characterAnimator.transform);
				}
			}

			// Counts down only while in Face.Idle, starting from 10 seconds. Each time it expires,
			// the Breaker trigger fires and the next wait is a random 5 to 10 seconds.
			if (currentState == hashStateFaceIdle) {
					timeToBreaker -= Time.deltaTime;
					if (timeToBreaker < 0f) {
						timeToBreaker = Random.Range(5f, 10f);
						TriggerIdle2();
					}
				}
		}
	}
	
	/// <summary>
	/// Returns the first transform tagged SkillCamera in the target's hierarchy, the target itself
	/// included, or null if none is tagged.
	/// </summary>
	public Transform GetCameraBone(GameObject target)
	{
		Transform bonePosition = null;
		Transform[] arrayOfBones = target.GetComponentsInChildren<Transform>();

		foreach (Transform boneTransform in arrayOfBones)
		{
			if (boneTransform.CompareTag("SkillCamera"))
			{
				bonePosition = boneTransform;
				break;
			}
		}
		return bonePosition;
	}

	/// <summary>
	/// Poses the selected character for its entry run and returns its camera bone. The entry drop
	/// point supplies both the scale and a local offset.
	/// </summary>
	public Transform SetupCharacterForEntryAnimation(Vector3 worldPosition, Vector3 lookAtPosition, bool useCameraBone)
	{
		characterAnimator.transform.localScale = dropPointEntryAnimation.localScale;
		
		characterAnimator.transform.position = worldPosition;
		
		characterAnimator.transform.LookAt(lookAtPosition);

		if (useCameraBone)
		{
			// With the camera bone in use, the model is turned to face away from lookAtPosition.
			// This also flips the direction of the offset applied next.
			characterAnimator.transform.rotation *= Quaternion.Euler(0f, 180f, 0f);
		}

		// Translate works in the model's own space here, so the drop point's localPosition is an
		// offset relative to where the model now faces.
		characterAnimator.transform.Translate(dropPointEntryAnimation.localPosition);
		
		cameraBone = GetCameraBone(characterAnimator.gameObject);
		// The pose just computed is what Update reapplies when the Animator enters Entry.Run.
		meshStateDict [hashStateEntryRun] = new MeshState (
			characterAnimator.transform.position,
			characterAnimator.transform.localScale,
			characterAnimator.transform.rotation,
			LayerMask.NameToLayer("3DChar"));
		
		playHeroBeginningSound();
		
		return cameraBone;
	}

	public int GetAnimatorStateNameHash() {
		// Returns 0 when there is no character Animator; 0 is also the value StartAnimation treats
		// as no state.
		int ret = 0;
		if (characterAnimator) {
			ret = characterAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
		}
		return ret;
	}

	public void SetTrigger(int trigger) {
		if (characterAnimator) {
			characterAnimator.SetTrigger(trigger);
		}
	}

	/*TRIGGERS*/
	public void TriggerIdle2() {
		if (characterAnimator == null)
			return;
		
		// Update's idle countdown also fires this trigger.
		characterAnimator.SetTrigger("Breaker");
	}
	
	public void TriggerHappyBig() {
		if (characterAnimator == null)
			return;
		
		characterAnimator.SetTrigger("HappyBig");
	}
	
	public void TriggerHappySmall() {
		if (characterAnimator == null)
			return;
		
		characterAnimator.SetTrigger("HappySmall");
	}
	
	public void TriggerHit() {
		if (characterAnimator == null)
			return;
		
		// Hit jumps straight to the state instead of going through a trigger, so it interrupts
		// whatever is playing.
		characterAnimator.Play(Animator.StringToHash("Face.on_hit"));
	}

	public void TriggerLose() {
		if (characterAnimator == null)
			return;
		characterAnimator.SetTrigger("Lose");
	}

	public void TriggerWin() {
		if (characterAnimator == null)
			return;
		characterAnimator.SetTrigger("Win");
	}

	public bool IsIdle() {
		// Reads the Animator live, unlike the two checks below, which use the currentState cached
		// by Update.
		return characterAnimator.GetCurrentAnimatorStateInfo(0).nameHash == hashStateFaceIdle;
	}

	public bool IsSkillAnimationPlaying() {
		return currentState == hashStateBodyCute1 || currentState == hashStateBodyCute2 || currentState == hashStateBodyPower1 || currentState == hashStateBodyPower2 || currentState == hashStateBodySuper;
	}

	public bool IsWinAnimationPlaying() {
		return currentState == hashStateWinEntry || currentState == hashStateWinExit || currentState == hashStateWinLoop;
	}

	/// <summary>
	/// Skill types jump straight to their body state after snapping to the skill pose. OnWin and
	/// Continue only set triggers, leaving chosenState at 0 so nothing is played directly. The hero
	/// sound is requested for every type.
	/// </summary>
	public void StartAnimation(CharacterAnimType animType)
	{
		int chosenState = 0;
		switch (animType)
		{
		case CharacterAnimType.Cute1:
			chosenState = hashStateBodyCute1;
			break;
		case CharacterAnimType.Cute2:
			chosenState = hashStateBodyCute2;
			break;
		case CharacterAnimType.Power1:
			chosenState = hashStateBodyPower1;
			break;
		case CharacterAnimType.Power2:
			chosenState = hashStateBodyPower2;
			break;
		case CharacterAnimType.Super:
			chosenState = hashStateBodySuper;
			break;
		case CharacterAnimType.OnWin:
			characterAnimator.SetTrigger("OnWin");
			break;
		case CharacterAnimType.Continue:
			characterAnimator.SetTrigger("Continue");
			break;
		default:
			break;
		}

		if (chosenState != 0) {
				meshStateDict[chosenState].SetMeshToState(characterAnimator.transform);
				characterAnimator.Play(chosenState);
		}
		playHeroSound(animType);
	}

	/// <summary>
	/// The ultimate model is loaded and its SkillCamera bone found only on the first call; later
	/// calls just retrigger it.
	/// </summary>
	public void StartUltimateAnim() {
		if (calacaAnimator == null) {
			GameObject calaca = Instantiate(Resources.Load("Models/Mesh_Ulti")) as GameObject;
			calacaAnimator = calaca.GetComponentInChildren<Animator>();
			Transform[] calacaBones = calacaAnimator.GetComponentsInChildren<Transform>();
			foreach (Transform boneTransform in calacaBones)
			{
				if (boneTransform.CompareTag("SkillCamera"))
				{
					calacaCameraBone = boneTransform;
					break;
				}
			}
		}
		calacaAnimator.SetTrigger(Animator.StringToHash("Ultimate"));
		calacaFullAnimating = true;
	}

	/// <summary>
	/// Spawns a hero's prefab once, caching its Animator and camera bone, and on every call sets
	/// the instance's active flag.
	/// </summary>
	private void LoadHeroAnimator(Hero hero, bool onLoadSetActive = true) {
		if (heroAnimators[(int)hero] == null) {
			GameObject heroObj = Instantiate(Resources.Load( prefabPath[(int)hero] )) as GameObject;
			heroAnimators[(int)hero] = heroObj.GetComponent<Animator>();
			heroCameraBones[(int)hero] = GetCameraBone(heroObj);
		}
		heroAnimators[(int)hero].gameObject.SetActive(onLoadSetActive);
	}

	Animator activeAnimator;
	Transform activeCameraBone;
	/// <summary>
	/// The victory scene always uses Hiro's model as the active animator. Update then starts the
	/// loop sound when OnWin.WaitForInput plays and hands control back at Limbo.
	/// </summary>
	public void StartVictoryAnimation() {

		if (heroAnimators[(int)Hero.Hiro] == null) {
			LoadHeroAnimator(Hero.Hiro);
		}

		activeAnimator = heroAnimators[(int)Hero.Hiro];
		activeAnimator.gameObject.SetActive(true);
		activeCameraBone = heroCameraBones[(int)Hero.Hiro];

		followBone.SetTargetBone(activeCameraBone);

		skillMeshState.SetMeshToState(activeAnimator.transform);
		activeAnimator.Play(Animator.StringToHash ("OnWin.Entry"));

		EvbeDor.Service.Get<SoundService>().Play("SFX_Victory_FlyIn", SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
	}

	/// <summary>
	/// Unlike the start, this does not activate the model; it relies on StartVictoryAnimation
	/// having done so.
	/// </summary>
	public void EndVictoryAnimation() {

		if (heroAnimators[(int)Hero.Hiro] == null) {
			LoadHeroAnimator(Hero.Hiro);
		}

		activeAnimator = heroAnimators[(int)Hero.Hiro];
		activeCameraBone = heroCameraBones[(int)Hero.Hiro];

		followBone.SetTargetBone(activeCameraBone);

		skillMeshState.SetMeshToState(activeAnimator.transform);
		activeAnimator.SetTrigger("Continue");

		EvbeDor.Service.Get<SoundService>().Play("SFX_Victory_FlyOut", SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
	}

	/// <summary>
	/// Level-up borrows Fred's model and jumps straight to the OnWin.Exit state. The model's
	/// AnimatorTriggeredParticles component must be present.
	/// </summary>
	public void StartLevelUpAnimation() {

		if (heroAnimators[(int)Hero.Fred] == null) {
			LoadHeroAnimator(Hero.Fred);
		}

		activeAnimator = heroAnimators[(int)Hero.Fred];
		activeAnimator.gameObject.SetActive (true);
		activeCameraBone = heroCameraBones[(int)Hero.Fred];
		
		followBone.SetTargetBone (activeCameraBone);

		skillMeshState.SetMeshToState (activeAnimator.transform);
		activeAnimator.Play (Animator.StringToHash ("OnWin.Exit"));
		activeAnimator.GetComponent<AnimatorTriggeredParticles> ().SetDirty ();
	}

	/// <summary>
	/// Defeat and revive use the selected character and its camera bone, posed with the shared
	/// skill pose.
	/// </summary>
	public void StartDefeatAnimation() {
		followBone.SetTargetBone(cameraBone);

		skillMeshState.SetMeshToState(characterAnimator.transform);
		characterAnimator.Play(Animator.StringToHash ("OnLose.Entry"));
		playHeroSound(CharacterAnimType.OnLose);
	}
	
	public void StartReviveAnimation() {
		followBone.SetTargetBone(cameraBone);
		
		skillMeshState.SetMeshToState(characterAnimator.transform);
		characterAnimator.SetTrigger("Revived");
		playHeroSound(CharacterAnimType.Continue);
	}

	public bool IsNonSelectedHeroAnimPlaying() {
		// True from a victory or level-up start until Update sees the borrowed animator reach
		// Limbo.
		return activeAnimator != null;
	}

	public bool IsOnWinLoop() {
		if (activeAnimator) {
			return activeAnimator.GetCurrentAnimatorStateInfo(0).nameHash == hashStateWinLoop;
		}
		return false;
	}

	// >> Call when triggering animations from the component!
	private void playHeroSound(CharacterAnimType animType)
	{
		// Builds "SFX_<HERO>_ANIM_<n>", where n is animType's integer value; for Fred this gives
		// SFX_FRED_ANIM_n. Heroes with no name mapped play nothing.
		string heroName = string.Empty;
		switch (selectedHero)
		{
		case Hero.Hiro:
			heroName = "HIRO";
			break;
		case Hero.HoneyLemon:
			// this hero will never use this feature..
			break;
		case Hero.Fred:
			heroName = "FRED";
			break;
		case Hero.GoGoTamago:
			heroName = "TAMAGO";
			break;
		case Hero.WasabiNoGinger:
			// this hero will never use this feature..
			break;
		case Hero.Baymax:
			heroName = "VINYLBAYMAX";
			break;
		}
		if (heroName == string.Empty) return;
		string soundID = string.Format("SFX_{0}_ANIM_{1}", heroName, (int)animType);
		EvbeDor.Service.Get<SoundService>().Play(soundID, SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
	}

	private void playHeroBeginningSound()
	{
		string heroName = string.Empty;
		switch (selectedHero)
		{
		case Hero.Hiro:
			heroName = "HIRO";
			break;
		case Hero.HoneyLemon:
			// this hero will never use this feature..
			break;
		case Hero.Fred:
			heroName = "FRED";
			break;
		case Hero.GoGoTamago:
			heroName = "TAMAGO";
			break;
		case Hero.WasabiNoGinger:
			// this hero will never use this feature..
			break;
		case Hero.Baymax:
			heroName = "VINYLBAYMAX";
			break;
		}
		if (heroName == string.Empty) return;
		// Same hero-name mapping as playHeroSound, with the fixed suffix BEGINNING; for Hiro this
		// gives SFX_HIRO_BEGINNING.
		string soundID = string.Format("SFX_{0}_{1}", heroName, "BEGINNING");
		EvbeDor.Service.Get<SoundService>().Play(soundID, SoundOpt.None, string.Empty, true, 1.0f, 1.0f, 128, 0.0f, false);
	}

	public void ResetToIdle()
	{
		if (characterAnimator) {
			// Only changes the Animator state; Update applies the idle pose when it sees the state
			// change.
			characterAnimator.Play(hashStateFaceIdle);
		}
	}

	public void StartSuperAnimation() {
		meshStateDict [hashStateBodySuper].SetMeshToState (characterAnimator.transform);
		characterAnimator.Play (hashStateBodySuper);
	}

	/// <summary>
	/// A target pose plus render layer. Despite the field names, SetMeshToState applies position
	/// and rotation in world space. As a struct it is copied on assignment, but nothing changes its
	/// fields after construction.
	/// </summary>
	private struct MeshState {

		private Vector3 localPosition;
		private Vector3 localScale;
		private Quaternion localRotation;

		private int layer;

		public MeshState(Vector3 position, Vector3 scale, Quaternion rotation, int renderLayer) {
			localPosition = position;
			localScale = scale;
			localRotation = rotation;
			layer = renderLayer;
		}

		public void SetMeshToState(Transform target) {
			target.localScale = localScale;
			target.position = localPosition;
			target.rotation = localRotation;
			
			// Inactive children are included so that every part of the model is moved to the
			// layer.
			Transform[] boneTransforms = target.GetComponentsInChildren<Transform>(true);
			foreach (Transform tBone in boneTransforms)
			{
				if(tBone)
					tBone.gameObject.layer = layer;
			}
		}
	}
}
