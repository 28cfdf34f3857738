/*
 * Tracks the player's progress through a fixed chain of tutorial stages, where each stage is
 * followed by its own COMPLETE step. Awake loads the current step from the game player record.
 * EndCurrentTutorial moves it forward, writes it back and marks the player dirty. The
 * CurrentTutorialStep getter also moves past some COMPLETE steps when a matching bit is set in the
 * player's tutorialStep flags. Dialogue calls go to the HiroPrompt given to InitDialogue, and the
 * vortex delegate fires only once the whole tutorial counts as complete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialService : EvbeDor.CSingleton
{
	/// <summary>
	/// Order matters: steps are compared as ints and advanced with ++ and += 1, so each COMPLETE
	/// value must sit right after its stage.
	/// </summary>
	public enum TUTORIALSTEP
	{
		START = 0,
		START_COMPLETE,
		SQUADSETUP,
		SQUADSETUP_COMPLETE,
		LEVELUP,
		LEVELUP_COMPLETE,
		EVOLVE,
		EVOLVE_COMPLETE,
		GACHA,
		GACHA_COMPLETE,
		TOTAL_STEPS
	}

	private const uint XP_UNIT = 206;

	private EventsVortexHandler m_vortex_delegate = null;

	/// <summary>
	/// StaterUnits returns this same list object, so callers share and can change it.
	/// </summary>
	private List<uint> m_starterUnits = new List<uint>() { 61, 94, 79 };

	private Unit m_addedSquadUnit = null;
	private Unit m_addedLevelUnit;
	private Unit m_addedLevelUnit2;
	public HiroPrompt Dialogue
	{
		get { return m_dialogue; }
	}
	public Vector3 ArrowPosition
	{
		get{ return m_arrowpos; }
		set{ m_arrowpos = value;}
	}
	public uint YellowID
	{
		get { return m_starterID; }
		set 
		{ 
			// The player's starterUnitId is updated as well, so the chosen unit is stored with the
			// player.
			m_starterID = value;
			GameUtility.GetGamePlayer().starterUnitId = (int)YellowID;
		}
	}
	public List<uint> StaterUnits
	{
		get{ return m_starterUnits; }
	}
	public Unit AddedSquadUnit
	{
		get
		{
		    // The unit is looked up again on every read using m_starterID, which overwrites the
		    // cached field.
		    m_addedSquadUnit = GameUtility.GetGamePlayer().GetUnit(m_starterID);
			return m_addedSquadUnit; 
		}
	}

	public Unit AddedLevelUnit
	{
		get{ return m_addedLevelUnit; }
		set{ m_addedLevelUnit = value; }
	}

	public Unit AddedLevelUnit2
	{
		get{ return m_addedLevelUnit2; }
		set{ m_addedLevelUnit2 = value; }
	}


	public uint ExpUnit
	{
		get 
		{ 
			return XP_UNIT; 
		}
	}

	public bool TutorialStarted
	{
		get{ return m_started; }
	}

	public TUTORIALSTEP CurrentTutorialStep
	{
		get 
		{
			D.Warn("Getting Current Step : " + (GameUtility.GetGamePlayer().tutorialStep & 2));
			//Check what the next step is
			switch(m_currentstep)
			{
				// Reading this property can change the step, by at most one per read and only from
				// these four COMPLETE steps; for example START_COMPLETE (1) with flag bit 2 set
				// becomes SQUADSETUP (2).
				case TUTORIALSTEP.START_COMPLETE: 
					if((GameUtility.GetGamePlayer().tutorialStep & 2) > 0)
					{
						m_currentstep+= 1;
					}
				break;
				case TUTORIALSTEP.SQUADSETUP_COMPLETE:
					if((GameUtility.GetGamePlayer().tutorialStep & 4) > 0)
					{
						m_currentstep+= 1;
					}
				break;
				case TUTORIALSTEP.LEVELUP_COMPLETE:
					if((GameUtility.GetGamePlayer().tutorialStep & 8) > 0)
					{
						m_currentstep+= 1;
					}
				break;
				case TUTORIALSTEP.EVOLVE_COMPLETE:
					if((GameUtility.GetGamePlayer().tutorialStep & 32) > 0)
					{
						m_currentstep+= 1;
					}
				break;
			}
			return m_currentstep; 
		}
		set{ m_currentstep = value; }
	}
	public bool HasCompleteGachaTutorial()
	{
		return GameUtility.GetGamePlayer().hasCompletedGachaTutorial;
	}
	public bool CanStartGachaTutorial()
	{
		// has completed the first battle/lesson?
		bool bCanGacha = false;
		// Returns true only if a completed level has LevelId 5.
		foreach (MLevelStats level in EvbeDor.Service.Get<QuestService>().CompletedLevels)
		{
			// complete the first battle
			if (level.LevelId == 5)
			{
				bCanGacha = true;
				break;
			}
		}
		
		if (bCanGacha)
		{
			return true;
		}
		
		return false;
	}	
	public void CompleteGachaTutorial()
	{
		GameUtility.GetGamePlayer().hasCompletedGachaTutorial = true;
		GameUtility.GetGamePlayer().IsDirty = true;
		m_started = false;
		int step = (int)TutorialService.TUTORIALSTEP.GACHA_COMPLETE;
		int result = 3;
		AnalyticsManager.trackTutorial(step, result);
		// The vortex starts only if TutorialComplete holds, which also needs the step to be past
		// EVOLVE.
		TriggerVortex ();
	}
	public bool TutorialComplete
	{
		get 
		{ 
			// Goes through the CurrentTutorialStep getter, so checking this can also move the step
			// forward.
			return (int)CurrentTutorialStep > (int)TUTORIALSTEP.EVOLVE && GameUtility.GetGamePlayer().hasCompletedGachaTutorial;
		}
	}
	public bool TutorialStepCompleted(TUTORIALSTEP tutorial_step)
	{
		return (int)CurrentTutorialStep > (int)tutorial_step;
	}
	void Awake()
	{
		m_currentstep = (TUTORIALSTEP)GameUtility.GetGamePlayer().um_tutorialStep;
		// Convert.ToUInt32 throws OverflowException if the stored starterUnitId is negative.
		m_starterID = System.Convert.ToUInt32(GameUtility.GetGamePlayer().starterUnitId);
		m_HUD = EvbeDor.Service.Get< HUDService >();
	}
	public void InitDialogue(HiroPrompt Dialogue)
	{
		m_dialogue = Dialogue;
		m_started = true;
	}
	public void ForwardProgress()
	{
		if(m_dialogue != null)
		{
			m_dialogue.ForwardProgress();
		}
	}
	public void ReverseProgress()
	{
		if(m_dialogue != null)
		{
			m_dialogue.ReverseProgress();
		}
	}
	public void HideDialogue(bool value, bool arrow = false)
	{
		if(m_dialogue != null)
		{
			m_dialogue.HideDialogue(value, arrow);
		}
	}
	public int GetTutorialProgress()
	{
		if(m_dialogue != null)
		{
			return m_dialogue.GetProgress();
		}
		// With no dialogue registered this returns int.MaxValue, which is larger than any real
		// progress value.
		return int.MaxValue;
	}
	public void EndCurrentTutorial(bool closepopup = true)
	{
		// The raw field is bumped first, then the getter may advance it once more. For example,
		// from SQUADSETUP with flag 4 set, the step ends at LEVELUP, no case matches and nothing
		// is tracked.
		m_currentstep++;
		int step = 99;
		int result = 99;
		bool should_track = false;
		switch(CurrentTutorialStep)
		{
			case TUTORIALSTEP.SQUADSETUP_COMPLETE : 
				result = 3;
				should_track = true;
				step = 6;
			break;
			case TUTORIALSTEP.LEVELUP_COMPLETE : 
				result = 4;
				should_track = true;
				step = 7;
			break;
			case TUTORIALSTEP.EVOLVE_COMPLETE : 
				result = 3;
				should_track = true;
				step = 8;
				AnalyticsManager.trackFirstTimeUserTeamExperience(AnalyticsManager.SCREEN.TUTORIAL,"dismiss_octane_info");
				TriggerVortex();
			break;
			case TUTORIALSTEP.GACHA_COMPLETE : 
				result = 3;
				should_track = true;
				step = (int)TutorialService.TUTORIALSTEP.GACHA_COMPLETE;
			break;
		}
		if(should_track)
		{
			AnalyticsManager.trackTutorial(step, result);
		}
		// The saved value is the step after any advance made by the getter.
		GameUtility.GetGamePlayer().um_tutorialStep = (int)CurrentTutorialStep;
		GameUtility.GetGamePlayer().IsDirty = true;
		m_started = false;
		if(closepopup)
		{
			EvbeDor.Service.Get< PopupService >().CloseTopestPopup(false);
		}
		CheckIndicatorHighLight();
	}

	public void SkipTutorial()
	{
		// This changes only the value in memory and is not written to the player record.
		CurrentTutorialStep = TUTORIALSTEP.TOTAL_STEPS;
	}
	public bool AddXpUnits()
	{
		// Units are granted only during LEVELUP and at most once per instance, because m_addedUnit
		// is never reset here.
		if(m_addedUnit == false && CurrentTutorialStep == TUTORIALSTEP.LEVELUP)
		{
			GamePlayer Player = GameUtility.GetGamePlayer();
			AddedLevelUnit = Player.AddUnit(XP_UNIT, false);
			m_addedUnit = true;
			return true;
		}
		return false;
	}
	public bool AddYellowUnit()
	{
		if(m_unitAdded == false && CurrentTutorialStep == TUTORIALSTEP.SQUADSETUP)
		{
			GamePlayer Player = GameUtility.GetGamePlayer();
	
			Unit unit = Player.AddUnit(7, false); // yellow octane
			// The granted unit is locked, and setting YellowID also saves its ID as the player's
			// starterUnitId.
			unit.is_locked = true;
			YellowID = unit.ID; 
			m_unitAdded = true;
			return true;
		}
		return false;
	}

	public void CheckIndicatorHighLight()
	{
		//first check where we are in the tutorial. 
		//Then we see what steps we have compeleted.
		//reduce by 1 to highlight the next one if we are one step behind
		int step_count = 0;

		// GACHA and later steps turn the notification off.
		if((int)CurrentTutorialStep > (int)TUTORIALSTEP.EVOLVE_COMPLETE)
		{
			EvbeDor.Service.Get<HUDService>().EnableTutorialNotification(false);
			return;//we are at the end of the tutorial. No need to highlight anything
		}

		// The highest flag set gives the count: bit 8 gives 3, bit 4 gives 2, bit 2 gives 1. At a
		// matching COMPLETE step the count is reduced. For example, SQUADSETUP_COMPLETE with only
		// bit 2 set gives 1 - 1 = 0, so the notification is off.
		if ((GameUtility.GetGamePlayer().tutorialStep & 8) > 0) 
		{
			step_count = 3;
		} 
		else if ((GameUtility.GetGamePlayer().tutorialStep & 4) > 0) 
		{
			step_count = 2;
		} 
		else if ((GameUtility.GetGamePlayer().tutorialStep & 2) > 0) 
		{
			step_count = 1;
		}
		
		if(CurrentTutorialStep == TUTORIALSTEP.EVOLVE_COMPLETE)
		{
			step_count -= 3;
		}
		
		else if(CurrentTutorialStep == TUTORIALSTEP.LEVELUP_COMPLETE)
		{
			step_count -= 2;
		}
		else if(CurrentTutorialStep == TUTORIALSTEP.SQUADSETUP_COMPLETE)
		{
			step_count -= 1;
		}

		if(step_count > 0)
		{
			EvbeDor.Service.Get<HUDService>().EnableTutorialNotification(true);
		}
		else
		{
			EvbeDor.Service.Get<HUDService>().EnableTutorialNotification(false);
		}
		
	}

	public void SetVortexDelegate(EventsVortexHandler vortex_delegate)
	{
		m_vortex_delegate = vortex_delegate;
	}

	private void TriggerVortex()
	{
		// Does nothing until a delegate has been set with SetVortexDelegate.
		if(TutorialComplete && m_vortex_delegate != null)
			m_vortex_delegate.InitVortex();
	}

	private uint m_starterID;
	private HiroPrompt m_dialogue;
	private HUDService m_HUD;
	/// <summary>
	/// Set to true by InitDialogue and set back to false when a tutorial ends.
	/// </summary>
	private bool m_started;
	private bool m_addedUnit;
	private bool m_unitAdded;
	private Vector3 m_arrowpos;

	private TUTORIALSTEP m_currentstep;
}
