/*
 * Runs the level-up screen, where the player picks material units to fuse into the unit shown in
 * UnitSoloDisplay.unitdata. Each selection goes through OnUnitSelected. That method updates the
 * shared static UnitSelectedList.selectedList, has UnitMaterialList recompute the cost and XP, and
 * redraws the thumbnail slots. Okay may first ask for confirmation when a rare material is
 * selected. Fuse then spends the materials through FuseUnitInList and starts the enhance
 * animation. OnLevelUp and OnLevelComplete come back through static events and reset the selection
 * and stat panels. Handlers are attached in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityExtensions;

public class UnitEnhanceControlLayer : UnitControlLayer
{
	[SerializeField] private GameObject m_attention;
	/// <summary>
	/// OnLevelUp reads indexes 0, 1 and 2 directly, so this array needs at least three entries.
	/// </summary>
	[SerializeField] private GameObject[] m_currentLayer = new GameObject[3];
	[SerializeField] private GameObject m_animateLevelup;
	[SerializeField] private UnitEnhanceAnimation_V2 m_enhanceAnimation;
	[SerializeField] private GameObject m_enhancelayer;
	[SerializeField] private UnitSlider m_slider;

	[SerializeField] private UnitSoloNewDisplay m_newstats;
	[SerializeField] private UnitSoloDisplay m_curstats;

	[SerializeField] private UnitStatsDisplay m_stats;
	[SerializeField] private UnitSellDynamicListHandler m_list;

	[SerializeField] private UITexture m_unitTex;
	[SerializeField] private UITexture m_frame;

	[SerializeField] private GameObject m_sortbutton;
	
	[SerializeField] private UIButton m_choosebutton;

	/// <summary>
	/// m_tframe and m_portrait are parallel arrays: Refresh uses the same index into both, so
	/// m_portrait must be at least as long as m_tframe.
	/// </summary>
	[SerializeField] private UITexture[] m_tframe = new UITexture[5];
	[SerializeField] private UITexture[] m_portrait = new UITexture[5];

	[SerializeField] private Animation m_animation;

	[SerializeField] private BoxCollider m_collider;

    /// <summary>
    /// Makes sure the tutorial is forwarded and the choose button enabled only once, on the first
    /// selection during the LEVELUP step; nothing shown here sets it back to false.
    /// </summary>
    private bool m_updated = false;

	public static GalnovoAction ON_FUSE;
	public static GalnovoAction BACK_TO_ALL;
    private static GalnovoAction xl;

	private TutorialService m_tutorial;

	private Unit m_selectedunit;

    /// <summary>
    /// The four handlers attached here are removed again in OnDisable, so the static events stop
    /// calling this layer while it is inactive. The choose button starts disabled until a material
    /// is picked.
    /// </summary>
    protected override void OnEnable()
	{
		UnitEnhanceAnimation_V2.ON_ANIMATION_COMPLETED += OnLevelComplete;
		UnitEnhanceAnimation.ON_LEVELUP += OnLevelUp;

		RareUnitWarning.ON_CONFIRM += Fuse;

		DragContent.OnUnitHold += OnUnitHold;

		base.OnEnable();
        m_choosebutton.SetButtonEnable(false, true);
		LoadTexture();
	}

	protected override void OnDisable()
	{
		UnitEnhanceAnimation_V2.ON_ANIMATION_COMPLETED -= OnLevelComplete;
		UnitEnhanceAnimation.ON_LEVELUP -= OnLevelUp;  
        
		RareUnitWarning.ON_CONFIRM -= Fuse;

		DragContent.OnUnitHold -= OnUnitHold;
        
		base.OnDisable();
	}
	
	/// <summary>
	/// m_tutorial is assigned here, not in OnEnable, so OnUnitSelected, OnUnitHold, Okay and
	/// OnLevelComplete depend on Start having already run.
	/// </summary>
	void Start()
	{
        m_tutorial = EvbeDor.Service.Get<TutorialService>();
    }

    /// <summary>
    /// Stores the unit for Fuse and OnLevelComplete. The current-stats panel is built from
    /// UnitSoloDisplay.unitdata, while the new-stats panel and the slider use the argument.
    /// </summary>
    public void InitUnitDisplay(Unit unit)
    {
        D.Warn("***************ENHANCE LAYER*********************", false);
        D.Warn(string.Format("Selected Unit: ID - {0}, DEF: {1}, ATK {2}, REC {3}, HP {4}", unit.ID, unit.GetTotalDef(), unit.GetTotalAttack(), unit.GetTotalRecovery(), unit.GetTotalHP()), false);

        m_selectedunit = unit;

        InitCurrentDisplay();
		
		if (m_newstats != null)
        {
            m_newstats.Init(unit);
            m_newstats.DisplayData();
		}
		
		if (m_slider != null)
        {
			m_slider.SetData(unit, 0, true);
		}
    }

	/// <summary>
	/// Requires UnitSoloDisplay.unitdata to be set. The current-stats panel gets a new Unit built
	/// from it rather than the shared object itself.
	/// </summary>
	private void InitCurrentDisplay()
	{
        Unit un = UnitSoloDisplay.unitdata;

        D.Warn("***************InitCurrentDisplay*********************", false);
        D.Warn(string.Format("Selected Unit: ID - {0}, DEF: {1}, ATK {2}, REC {3}, HP {4}", un.ID, un.GetTotalDef(), un.GetTotalAttack(), un.GetTotalRecovery(), un.GetTotalHP()), false);

        Unit display = new Unit(un);

        m_curstats.displayUnit = display;

        D.Warn("***************Display Unit*********************", false);
        D.Warn(string.Format("DisplayUnit: ID - {0}, DEF: {1}, ATK {2}, REC {3}, HP {4}", m_curstats.displayUnit.ID, m_curstats.displayUnit.GetTotalDef(), m_curstats.displayUnit.GetTotalAttack(), m_curstats.displayUnit.GetTotalRecovery(), m_curstats.displayUnit.GetTotalHP()), false);

        m_curstats.DisplayData();
	}

	private void LoadTexture()
	{
		m_frame.SetTexture(UnitSoloDisplay.unitdata.GetBigFrameTexture());
        m_unitTex.SetTexture(GameUtility.GetIconThumbnailTextureForUnit(UnitSoloDisplay.unitdata));
	}

    /// <summary>
    /// During the LEVELUP tutorial step, selection is handled here instead of in the base class. A
    /// unit whose ID is already in m_curDict is not added again, and the limit events fire only
    /// after an actual add. Outside the tutorial, the base class handles the selection, and the
    /// choose button is enabled exactly when the static selection is non-empty.
    /// </summary>
    protected override void OnUnitSelected(object[] param)
	{
		if(m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.LEVELUP)
        {
			m_cur = (UnitDragContent) param[0];
			
			if (!m_curDict.ContainsValue(m_cur.UnitData.ID))
            {
				UnitSelectedList.AddUnitToList(m_cur.UnitData);
				
				UpdateKeys();
				
				// The limit counts as reached only when the count equals m_limit exactly; any
				// other count after an add raises ON_LIMIT_OFF.
				if(ON_LIMIT_REACHED != null && m_curDict.Count == m_limit)
                {
					ON_LIMIT_REACHED();
				}
                else if(ON_LIMIT_OFF != null)
                {
					ON_LIMIT_OFF();
				}
				
				RefreshCountList();
				
			}
			
			((UnitMaterialList)m_selectedList).ComputeCost();

            if (!m_updated)
            {
                m_tutorial.ForwardProgress();

                m_updated = true;
                m_choosebutton.SetButtonEnable(true, true);
            }
		}
        else
        {
			base.OnUnitSelected(param);
            
			((UnitMaterialList)m_selectedList).ComputeCost();
            
			if(UnitSelectedList.selectedList.Count == 0)
            {
                m_choosebutton.SetButtonEnable(false, true);
			}
            else
            {
                m_choosebutton.SetButtonEnable(true, true);
			}
		}
		
		Refresh();
	}

	private void OnBack(params object[] data)
	{
		m_list.Refresh();
	}

	private void OnUnitHold(params object[] data)
	{
		if (m_tutorial.CurrentTutorialStep != TutorialService.TUTORIALSTEP.LEVELUP)
        {
			GameUtility.LaunchUnitDetailDisplay((Unit)data[1]);
		}
	}
	
	/// <summary>
	/// With no selection, every frame is hidden and every portrait shows the empty avatar.
	/// Otherwise the first Count slots are shown and the rest are reset. For example, 2 selected
	/// units with 5 frames show slots 0 and 1 and clear slots 2 to 4. The loop indexes m_tframe by
	/// selection position, so it relies on the selection having no more entries than m_tframe.
	/// </summary>
	private void Refresh()
	{
		var selected = UnitSelectedList.selectedList;

        string path;
        Texture empty;
        if (selected.Count == 0)
        {
            path = "Textures/UnitThumbNails/avatar_empty";
            empty = Resources.Load<Texture>(path);
            
            for (int i = 0; i < m_tframe.Length; i++)
            {
                m_tframe[i].gameObject.SetActive(false);
                m_portrait[i].SetTexture(empty);
            }

            return;
        }

        int j = 0;
        for (; j < selected.Count; j++)
        {
            if (m_tframe[j] != null)
            {
                m_tframe[j].gameObject.SetActive(true);
                DisplayUnit(selected[j], m_portrait[j], m_tframe[j]);
            }
        }

        path = "Textures/UnitThumbNails/avatar_empty";
        empty = Resources.Load<Texture>(path);

        for (int i = j; i < m_tframe.Length; i++)
        {
            if (m_tframe[i] != null)
            {
                m_tframe[i].gameObject.SetActive(false);
                m_portrait[i].SetTexture(empty);
            }
        }
	}

	private void DisplayUnit(Unit unitdata, UITexture thumbnail, UITexture frame)
	{
		if(thumbnail != null)
        {
            thumbnail.SetTexture(unitdata.GetIconThumbnailTexture());
		}
		
		if(frame != null)
        {
			frame.SetTexture(unitdata.GetSmallFrameTexture());
		}
	}

	
	/// <summary>
	/// Resets the screen after a level-up: it disables the choose button, empties the base list and
	/// the static selection, then redraws the empty slots.
	/// </summary>
	private void Clear()
	{
		((UnitMaterialList)m_selectedList).ComputeCost();
        m_choosebutton.SetButtonEnable(false, true);
		ClearList();
		UnitSelectedList.selectedList.Clear();				
		Refresh();
	}
	
	/// <summary>
	/// Plays the back transition, raises BACK_TO_ALL, drops the whole selection and shows the
	/// bottom HUD again.
	/// </summary>
	private void Back()
	{
		m_animation.TryPlayClip("Transition_Levelup_back");
        BACK_TO_ALL.InvokeEvent();
		UnitSelectedList.ClearList();
		Refresh();
		EvbeDor.Service.Get<HUDService>().OpenHUD(true, HUDService.HUDType.Bottom);
	}
	
	private void DisplayCurrentLayer(bool value)
	{
		for(int i = 0; i < m_currentLayer.Length; i++)
        {
			m_currentLayer[i].SetActive(value);
		}
	}
	
	/// <summary>
	/// If the rare-unit flag is set, the selection is shown and a confirmation popup opens. Its OK
	/// button closes the popup and fuses; Cancel only closes it. The tutorial dialogue is hidden
	/// right after either path, even while the popup is still open.
	/// </summary>
	private void Okay()
	{
		if(UnitSelectedList.rareUnit)
        {
			m_selectedList.DisplaySelectedList();

			PopupService popup = EvbeDor.Service.Get<PopupService>();
			string ok = Text.Get("BUTTON_OK");
			popup.ShowGeneralPopup(Text.Get("BM_USL_ATT_TITLE"), Text.Get("BM_USL_ATT_DES") + "\n" + Text.Get("BM_USL_ATT_DESB"), ErrorType.OtherErrors, ok,
					delegate(object[] action) {
						EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
						Fuse();
				    }, Text.Get("BUTTON_CANCEL"),
					delegate(object[] action) {
						EvbeDor.Service.Get<PopupService>().CloseTopestPopup();
				    }, false);
		}
        else
        {
			Fuse();
		}
        if (m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.LEVELUP)
        {
            m_tutorial.HideDialogue(true);
        }
	}

	/// <summary>
	/// Handles UnitEnhanceAnimation.ON_LEVELUP, not the V2 animation's event. It switches to the
	/// third layer, hides the bottom HUD, starts the slider's level-up run and clears the
	/// selection. It then enables the collider and hides the sort button.
	/// </summary>
	private void OnLevelUp(params object[] data)
	{
		m_currentLayer[0].SetActive(false);
		m_currentLayer[1].SetActive(false);
		m_currentLayer[2].SetActive(true);

		EvbeDor.Service.Get<HUDService>().OpenHUD(false, HUDService.HUDType.Bottom);
		m_slider.StartLevelUp();
		m_list.Refresh();
		
		Clear();

		m_collider.enabled = true;
		m_sortbutton.SetActive(false);
	}

	/// <summary>
	/// Also serves as the RareUnitWarning.ON_CONFIRM handler, which is why it takes an optional
	/// object array. The animation gets its initial data before FuseUnitInList changes the unit.
	/// When the fusion returns false (not enough coins or a removal failed), the layers are left as
	/// they were.
	/// </summary>
	private void Fuse(object[] data = null)
	{
        m_attention.SetActive(false);
        m_enhanceAnimation.SetInitialData(m_selectedunit);

		bool ret = ((UnitMaterialList)m_selectedList).FuseUnitInList();

        if (ret)
        {
            m_animateLevelup.SetActive(true);
            m_enhancelayer.SetActive(false);
            EvbeDor.Service.Get<HUDService>().OpenHUD(false, HUDService.HUDType.Bottom);
            m_enhanceAnimation.Init();
        }
	}

	/// <summary>
	/// Runs when the V2 enhance animation finishes. It forwards the tutorial once during LEVELUP,
	/// empties the selection and redraws both stat panels from the updated unit. It also shows the
	/// current layer again.
	/// </summary>
	private void OnLevelComplete(object[] data)
	{
		if(m_tutorial.CurrentTutorialStep == TutorialService.TUTORIALSTEP.LEVELUP)
        {
			m_tutorial.ForwardProgress();
			m_tutorial.HideDialogue(false);
		}
		
		EvbeDor.Service.Get<HUDService>().OpenHUD(false, HUDService.HUDType.Bottom);
		m_list.Refresh();
        m_choosebutton.SetButtonEnable(false, true);
		ClearList();
		UnitSelectedList.selectedList.Clear();
		Refresh();
		InitCurrentDisplay();
		DisplayCurrentLayer(true);
        
		m_newstats.Init(m_selectedunit);
        m_newstats.DisplayData();

        m_choosebutton.SetButtonEnable(false, true);
	}
}
