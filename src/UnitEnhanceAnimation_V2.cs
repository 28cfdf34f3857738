/*
 * Plays the level-up sequence. Init spawns one card per selected unit at slot positions and
 * launches them 0.1 s apart. After 0.5 s it moves the first card. Each card's ON_MOVE_END plays
 * the robot and hit effects and starts the next card. When every card has arrived, the completion
 * effect plays and PlaySlider runs the level slider. Slider events update the stats and the "+N"
 * level label. Clicks first skip the slider, then switch to the next layer and raise
 * ON_ANIMATION_COMPLETED.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using EvbeDor;
using UnityExtensions;

// animates enhancement parent class
public class UnitEnhanceAnimation_V2:MonoBehaviour {


	#region constants
	/// <summary>
	/// DelayedLaunchSequence waits this long after every card is launched and before the first card
	/// moves.
	/// </summary>
	const float DELAY_BEFORE_MOVEMENT = 0.5f;
	#endregion
	#region serialized members
    /// <summary>
    /// Init reads indices 0 to 4, so five slots are needed.
    /// </summary>
    [SerializeField]
    private Transform[] m_slots;
    [SerializeField]
    private GameObject m_templateObj;
    [SerializeField]
    private GameObject m_labelAnim;
    [SerializeField]
    private ParticleSystem m_complete;
    [SerializeField]
    private ParticleSystem m_hitglow;
    [SerializeField]
    private ParticleSystem m_squareGathering;
    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private GameObject m_info;
    [SerializeField]
    private UnitStatsDisplay m_currentdisplay;
    [SerializeField]
    private UnitSoloNewDisplay m_newDisplay;
    [SerializeField]
    private UnitMaterialList m_materialList;
    [SerializeField]
    private UnitSlider m_slider;
    [SerializeField]
    private BoxCollider m_collider;
    [SerializeField]
    private GameObject m_nextlayer;
    [SerializeField]
    private UnitEnhanceControlLayer m_control;
    [SerializeField]
    private Animation m_lvlAnimation;
    [SerializeField]
    private UILabel m_lvllabel;
	#endregion

    /// <summary>
    /// Cards created by Init, in the same order as UnitSelectedList.selectedList.
    /// </summary>
    private List<GameObject> m_animatedObj;
    /// <summary>
    /// Counts the ON_BARMAX events since the last enable and is shown as "+N".
    /// </summary>
    private int m_lvlcount;
    /// <summary>
    /// Counts card arrivals, so it is also the index of the next card to move. It is reset to 0
    /// once every selected card has arrived.
    /// </summary>
    private int m_hitcount;

	public static GalnovoAction ON_ANIMATION_COMPLETED;

	/// <summary>
	/// Set when the slider starts; the first click clears it.
	/// </summary>
	private bool m_isSliderPlaying;

	/// <summary>
	/// Set by ON_LEVEL_COMPLETED or by a skip click, and it lets the next click leave the screen.
	/// </summary>
	private bool m_ready;



	private Task m_AnimationTask;

	/// <summary>
	/// ON_BARMAX has two handlers, so each bar fill both updates the stats and bumps the level
	/// label.
	/// </summary>
	void OnEnable() {

		UnitSlider.ON_BARMAX += UpdateCurStats;
		UnitEnhanceMaterial.ON_MOVE_END += PlayRobotAnimation;
		UnitSlider.ON_LEVEL_COMPLETED += ReadyToQuit;
		UnitSlider.ON_BARMAX += OnBarMax;
        m_lvlAnimation.gameObject.SetActive(false);
        m_lvlcount = 0;
        if (m_labelAnim != null)
        {
            m_labelAnim.SetActive(false);
        }
	}

	void OnDisable() {
		UnitSlider.ON_BARMAX -= UpdateCurStats;
		UnitEnhanceMaterial.ON_MOVE_END -= PlayRobotAnimation;
		UnitSlider.ON_LEVEL_COMPLETED -= ReadyToQuit;
		UnitSlider.ON_BARMAX -= OnBarMax;
	}

    /// <summary>
    /// Example: on the third fill in this enable cycle, the label shows the localized level text
    /// followed by "+3".
    /// </summary>
    void OnBarMax(object[] data ) {
        m_lvlcount += 1;
        m_lvllabel.text = String.Format(Text.Get("BM_UTM_LEVEL_BTN") + "+{0}", m_lvlcount);
        m_lvlAnimation.gameObject.SetActive(true);
        m_lvlAnimation.TryPlayClip("label_in");
    }

	/// <summary>
	/// data[0] is the unit and data[1] is a level. Example: with data[1] = 5 the lookup uses level
	/// 4, and the new Unit gains the difference between that level's XP and its own exp before it
	/// is displayed.
	/// </summary>
	void UpdateCurStats(params object[] data) {
		Unit unit = new Unit((Unit)data[0]);

		// compute the exp value of the level
		uint level = (uint)Convert.ToInt32(data[1]) - 1;
		uint exp   = unit.GetXPForLevel((int)level);

		// figure out how much exp to push to unit
		int unitexp = (int)(exp - unit.exp);
		unit.AddEXP(unitexp);

		m_currentdisplay.SetData(unit);
		m_currentdisplay.DisplayData();

	}

	void ReadyToQuit(params object[] data) {
		m_ready = true;
	}

	/// <summary>
	/// Runs once per card arrival.
	/// </summary>
	void PlayRobotAnimation(params object[] data) {

        m_animation.TryPlayClip("robot_scale");

		if(m_hitglow != null) {
			// Each hit clones the glow, so overlapping hits each play their own effect.
			GameObject go = (GameObject)GameObject.Instantiate(m_hitglow.gameObject, m_hitglow.transform.position, m_hitglow.transform.rotation);
			go.GetComponent<ParticleSystem>().Play();
		}

		PlayHitAnimation();
	}

	/// <summary>
	/// ComputeCost must run before Exp is read, because the slider is seeded with that value.
	/// </summary>
	public void SetInitialData(Unit unit) {
		m_currentdisplay.SetData(unit);
		m_newDisplay.Init(unit);
		m_materialList.ComputeCost();
		int exp = (int)m_materialList.Exp;
		m_slider.SetData(unit, exp, true);
	}

	/// <summary>
	/// Example with three cards: arrival 1 sets the count to 1 and starts card 1, and arrival 2
	/// starts card 2. Arrival 3 reaches 3, so no card starts and the finish branch runs. The slider
	/// only starts when m_complete is assigned.
	/// </summary>
	void PlayHitAnimation() {
		List<Unit> selectedUnits = UnitSelectedList.selectedList;

        if (m_squareGathering != null)
        {
            m_squareGathering.Play();
        }

		m_hitcount += 1;
        if ( m_hitcount < m_animatedObj.Count ) {
            this.StartTask( m_animatedObj[m_hitcount].GetComponent<UnitEnhanceMaterial>().StartMoving());
		}

		if(m_hitcount == selectedUnits.Count) {

			//finish
			m_hitcount = 0;
			
			if(m_complete != null) {
				Service.Get<SoundService>().Play("SFX_LEVELUP_ANIM" );
				m_complete.Play();
                if (m_squareGathering != null)
                {
                    m_squareGathering.Stop();
                }
                m_animation.TryPlayClip("robot_scale_final");
				
				this.StartTask(PlaySlider());
			}
		}
	}

	/// <summary>
	/// Parents the clone under this object, so the slot's local position applies in this object's
	/// space.
	/// </summary>
	GameObject CreateGameObject( Vector3 Position ) {
		GameObject go = (GameObject)GameObject.Instantiate(m_templateObj);
		go.transform.parent = this.transform;
		go.transform.localPosition = Position;
		go.transform.localScale = Vector3.one;
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Waits until the completion particles have died. It then reveals the info and label, pushes
	/// the material XP to the slider and refreshes the before and after displays from
	/// UnitSoloDisplay.unitdata. The slider starts only if the current display, material list and
	/// new display are all assigned.
	/// </summary>
	IEnumerator PlaySlider() {

		while(m_complete.IsAlive() == true) {
			yield return new WaitForEndOfFrame();
		}

		Service.Get<SoundService>().Play("SFX_CARD_LEVELUP_ANIM" );
		if(m_info != null) {
			m_info.SetActive(true);
		}

        if (m_labelAnim != null)
        {
            m_labelAnim.SetActive(true);
        }

		if(m_currentdisplay != null) {
			m_currentdisplay.DisplayData();
			if(m_materialList != null && m_newDisplay != null) {

				// update the bar, sets the transition properly
				m_slider.UpdateExp( (int)m_materialList.Exp );

				m_newDisplay.SetNewDisplay( UnitSoloDisplay.unitdata );
				m_newDisplay.DisplayNewData();
				m_newDisplay.DisplayDifference();

				if(m_slider != null) {
					m_slider.StartLevelUp();
					m_isSliderPlaying = true;
				}
			}
		}
	}




	/// <summary>
	/// Checks Time.time once per frame end, so the real wait is the delay rounded up to the frame;
	/// SetUnitData then starts the card flip.
	/// </summary>
	IEnumerator Launch(UnitEnhanceMaterial mat, Unit data, float delay ) {

		float startTime = Time.time;
		float timeElapsed = 0;
		while(timeElapsed < delay ) {
			timeElapsed = Time.time - startTime;
			yield return new WaitForEndOfFrame();
		}

		mat.SetUnitData(data);
	}

	/// <summary>
	/// Only card 0 is started here; each later card is started by PlayHitAnimation when the
	/// previous one arrives.
	/// </summary>
	IEnumerator DelayedMovement(float delay) {
		float startTime = Time.time;
		float timeElapsed = 0;
		while(timeElapsed < delay ) {
			timeElapsed = Time.time - startTime;
			yield return new WaitForEndOfFrame();
		}

        this.StartTask(m_animatedObj[0].GetComponent<UnitEnhanceMaterial>().StartMoving());
	}

	// one at a time
	IEnumerator DelayedLaunchSequence() {

		List<Unit> selected = UnitSelectedList.selectedList;
		for( int i = 0; i < selected.Count; ++i) {
			yield return this.StartTask( Launch(m_animatedObj[i].GetComponent<UnitEnhanceMaterial>(), selected[i], 0.1f)).UntilDone;
		}
		// wait
		this.StartTask( DelayedMovement( DELAY_BEFORE_MOVEMENT ) );
	}

	/// <summary>
	/// Slot layouts by selection count: 1 uses slot 2; 2 uses slots 1 and 3; 3 uses slots 1 to 3; 4
	/// uses slots 0, 1, 3 and 4; 5 uses all five. Any other count creates no cards.
	/// </summary>
	public void Init() {

		m_animatedObj = new List<GameObject>();

		List<Unit> selectedUnits = UnitSelectedList.selectedList;

		// depending on the number of slots
		switch(selectedUnits.Count) {
		case 1 :
			m_animatedObj.Add(CreateGameObject(m_slots[2].localPosition));
			break;
		case 2 :
			m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
			break;
		case 3 :
			m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[2].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
			break;
		case 4 :
			m_animatedObj.Add(CreateGameObject(m_slots[0].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[4].localPosition));
			break;
		case 5 :
			m_animatedObj.Add(CreateGameObject(m_slots[0].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[1].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[2].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[3].localPosition));
			m_animatedObj.Add(CreateGameObject(m_slots[4].localPosition));
			break;
		}

        m_AnimationTask = this.StartTask( DelayedLaunchSequence() );

	}

	/// <summary>
	/// The first click while the slider plays stops it and shows the final stats. A later click,
	/// once m_ready is set, hands the unit to the control layer and leaves.
	/// </summary>
	void OnClick() {

		if(m_isSliderPlaying == true) {

			// you want this order
			m_slider.StopLevelUp();
			m_ready = true; //trigger next layer
            m_isSliderPlaying = false;
            m_currentdisplay.SetData(UnitSoloDisplay.unitdata);
            m_currentdisplay.DisplayData();

        } else if ( m_ready == true) {

			m_control.InitUnitDisplay(UnitSoloDisplay.unitdata);

			// open the NOW button
			m_ready = false;
			m_nextlayer.SetActive(true);
			// Deactivating this object triggers OnDisable, which removes the four event
			// subscriptions.
			this.gameObject.SetActive(false);
            m_info.SetActive(false);
			
			if(ON_ANIMATION_COMPLETED != null) {
				ON_ANIMATION_COMPLETED();
			}
		} 
	}



}
