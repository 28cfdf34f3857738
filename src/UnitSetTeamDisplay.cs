/*
 * Shows the player's active squad as a panel of formation slots that slides between a top position
 * and one m_limit lower. UpdateTeamSquad tints each slot by unit element, loads its background and
 * logo textures, and spawns the unit's full prefab through a coroutine. Squad-change events and
 * OnDisable destroy those objects and bump m_loadGeneration so loads still in flight are dropped.
 * Drag events move the panel directly, OnDragEnded or MoveSlider start Slide, and snap ends a
 * slide by fixing position, the m_Image flip and the isMoving and m_reached flags. Slot colliders
 * are switched on whenever the panel goes down and off whenever it goes up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDor;
using System;
using UnityExtensions;

public class UnitSetTeamDisplay : MonoBehaviour
{
    [SerializeField] UITexture[] m_frame;
    [SerializeField] UITexture[] m_background;
    [SerializeField] GameObject[] m_tvbar;
    [SerializeField] UITexture[] m_logo;
    [SerializeField] Transform[] m_dispparent;
    [SerializeField] BoxCollider[] m_box;
    /// <summary>
    /// Background texture names per slot under Textures/UnitUIFrame, used for slots that hold a
    /// unit.
    /// </summary>
    [SerializeField] string[] m_bgpath2;
    /// <summary>
    /// Background texture names per slot, used for empty (null) formation entries.
    /// </summary>
    [SerializeField] string[] m_bgpath;
    /// <summary>
    /// Local y distance between the top position and the lowered position; also the scale for slide
    /// duration.
    /// </summary>
    [SerializeField] float m_limit;
    /// <summary>
    /// Seconds a slide over the full m_limit distance takes; shorter slides take proportionally
    /// less.
    /// </summary>
    [SerializeField] float m_timeToReach;
    [SerializeField] Transform m_Image;
    [SerializeField] Camera m_camera;
	[SerializeField] GameObject m_root;

    public List<Unit> TestData = new List<Unit>();// test
    public List<Unit> m_squaddata = new List<Unit>();

    private List<GameObject> m_unitdisplay = new List<GameObject>();
    /// <summary>
    /// Incremented whenever the spawned unit objects are destroyed; a prefab load that finishes
    /// under an older value discards its result.
    /// </summary>
    private int m_loadGeneration;

    /// <summary>
    /// True while the panel follows a drag or a slide is running; snap clears it.
    /// </summary>
    private bool isMoving;
    [SerializeField]
    private bool m_movable;
    /// <summary>
    /// False from the start of Slide until snap; MoveSlider refuses to start while it is false.
    /// </summary>
    private bool m_reached = true;
    /// <summary>
    /// Whether the panel is at, or heading to, the top position; snap uses it to flip m_Image.
    /// </summary>
    private bool m_up = true;
    /// <summary>
    /// Resting top position, captured in Awake after the screen-height adjustment; the lowered
    /// position is this minus m_limit on y.
    /// </summary>
    private Vector3 topPosition;

    private bool dragUp;
    /// <summary>
    /// A summed drag delta above this, or below its negative, decides direction by flick rather
    /// than by position.
    /// </summary>
    private float m_threshold = 1f;
    /// <summary>
    /// When the summed recent drag delta exceeds this in magnitude, the release jumps to the end
    /// position instead of animating.
    /// </summary>
    private float m_largeMovementThreshold = 50f;
    /// <summary>
    /// The last five vertical drag deltas, oldest dropped first; summed on release to read the
    /// flick direction.
    /// </summary>
    private Queue<float> m_Deltas = new Queue<float>(5);

    #region Squad Frame Color
    /// <summary>
    /// UpdateTeamSquad tints frames, backgrounds and bar textures with the F_ values, and uses
    /// F_GRAY for reset and empty slots.
    /// </summary>
    Color BK_RED
    {
        get { return new Color(123f / 255f, 0f, 0f); }//bar_dark_red
    }
    Color F_RED
    {
        get { return new Color(0.88235f, 0f, 0f); }//bar_light_red
    }
    Color BG_RED
    {
        get { return new Color(0.4314f, 0.1765f, 0.1765f); }//bar_BG_red
    }

    Color BK_PURPLE
    {
        get { return new Color(137f / 255f, 45f / 255f, 0f); }//bar_dark_purple
    }
    Color F_PURPLE
    {
        get { return new Color(0.5098f, 0f, 1f); }//bar_light_purple
    }
    Color BG_PURPLE
    {
        get { return new Color(0.3137f, 0.1765f, 0.4314f); }//bar_BG_purple
    }

    Color BK_YELLOW
    {
        get { return new Color(1f, 215f / 255f, 0f); }//bar_dark_yellow
    }
    Color F_YELLOW
    {
        get { return new Color(1f, 0.8235f, 0f); }//bar_light_yellow
    }
    Color BG_YELLOW
    {
        get { return new Color(0.39216f, 0.29412f, 0.01961f); }//bar_BG_yellow
    }

    Color BK_BLUE
    {
        get { return new Color(38f / 255f, 64f / 255f, 1f); }//bar_dark_blue
    }
    Color F_BLUE
    {
        get { return new Color(0f, 0.2196f, 0.8196f); }//bar_light_blue
    }
    Color BG_BLUE
    {
        get { return new Color(0.1765f, 0.6696f, 0.43922f); }//bar_BG_blue   
    }

    Color BK_GREEN
    {
        get { return new Color(79f / 255f, 211f / 255f, 79f / 255f); }//bar_dark_green
    }
    Color F_GREEN
    {
        get { return new Color(0.098039f, 0.784313f, 0.588235f); }//bar_light_green
    }
    Color BG_GREEN
    {
        get { return new Color(0.15686f, 0.29412f, 0.2549f); }//bar_BG_green
    }

    Color BK_GRAY
    {
        get { return new Color(1f, 1f, 1f); }
    }
    Color F_GRAY
    {
        get { return new Color(1f / 2f, 1f / 2f, 1f / 2f); }
    }
    Color BG_GRAY
    {
        get { return new Color(1f / 2f, 1f / 2f, 1f / 2f); }
    }
    #endregion

    #region Coroutine
    /// <summary>
    /// Duration is proportional to distance: m_limit 200 and m_timeToReach 0.4 give 0.2 s for a
    /// 100-unit move. Moves of a quarter m_timeToReach or less, including zero-length moves, and
    /// snapToEnd requests skip the animation and snap at once.
    /// </summary>
    private IEnumerator Slide(Vector3 startpos, Vector3 endpos, bool snapToEnd = false)
    {
        float startTime = Time.time;
        float timeElapsed = 0f;
        m_reached = false;

        float timeToReach = Mathf.Abs(endpos.y - startpos.y) / m_limit * m_timeToReach;
        if (snapToEnd || timeToReach <= m_timeToReach/4f)
        {
            snap(endpos);
            yield break;
        }
        // On the last frame the ratio can pass 1; Vector3.Slerp clamps it, and the snap below sets
        // the exact end anyway.
        while (timeElapsed < timeToReach)
        {
            timeElapsed = Time.time - startTime;
            transform.localPosition = Vector3.Slerp(startpos, endpos, timeElapsed / timeToReach);
            yield return new WaitForEndOfFrame();
        }

        snap(endpos);
    }

    /// <summary>
    /// Flips m_Image vertically to match m_up (1 at top, -1 when down), places the panel exactly at
    /// endpos and clears the movement flags so MoveSlider can run again.
    /// </summary>
    private void snap(Vector3 endpos)
    {
        Vector3 scale = m_Image.localScale;
        if (m_up == true)
            scale.y = 1f;
        else
            scale.y = -1f;
        m_Image.localScale = scale;
        transform.localPosition = endpos;
        m_reached = true;
        isMoving = false;
    }
    #endregion

    #region Events
    void Awake()
    {
		// Raises the panel by half the extra root height over the designed height; for example, a
		// root height of 1280 against a designed 1136 adds 72. topPosition must be read after
		// this.
		transform.localPosition += new Vector3(0, (EvbeDorUtilities.RootScreenHeight () - EvbeDorUtilities.designedHeight) * 0.5f, 0);

        topPosition = transform.localPosition;
        // Called only from Awake, so re-enabling the panel does not register it again.
        RegisterHandler();
    }

    void OnEnable()
    {
        // Each subscription here is removed one-for-one in OnDisable; every squad-change event
        // rebuilds the slots through OnSquadEdited.
        UnitSquadFrameDrag.OnDragPressed += OnDragPressed;
        UnitSquadFrameDrag.OnDragEnded += OnDragEnded;

        SquadSetup.OnSquadPageClosed += OnSquadEdited;
        SquadEditHandler.SQUAD_EDIT_CLOSE += OnSquadEdited;
        SquadControlLayer.ON_CLOSE += OnSquadEdited;
        UnitStarterSelection.ON_SQUAD_EDITED += OnSquadEdited;
        HiroPrompt.ON_CLOSE += OnSquadEdited;
        // Rebuilds the slots on every enable, since OnDisable destroyed the spawned units.
        UpdateTeamSquad();
        // A movable panel takes slot clicks only while it is down.
        if (m_movable)
        {
            SetColliders(!m_up);
        }
	}

    void OnDisable()
    {
        UnitSquadFrameDrag.OnDragPressed -= OnDragPressed;
        UnitSquadFrameDrag.OnDragEnded -= OnDragEnded;

        SquadSetup.OnSquadPageClosed -= OnSquadEdited;
        SquadEditHandler.SQUAD_EDIT_CLOSE -= OnSquadEdited;
        SquadControlLayer.ON_CLOSE -= OnSquadEdited;
        UnitStarterSelection.ON_SQUAD_EDITED -= OnSquadEdited;
        HiroPrompt.ON_CLOSE -= OnSquadEdited;
        // Destroys the spawned units and bumps the generation, so prefab loads still waiting on
        // the asset service drop their result instead of adding to a disabled panel.
        foreach (GameObject obj in m_unitdisplay)
        {
			Destroy(obj);
        }
        m_unitdisplay.Clear();
        ++m_loadGeneration;
        m_reached = true;
        
        // Reverses the DisableAllFx call made after each unit prefab is spawned.
        GameUtility.OnEnableAllFx();// fx
    }

    /// <summary>
    /// Any squad-edit close event lands here with its arguments ignored: old unit objects are
    /// destroyed, pending loads are invalidated, and the slots are rebuilt from the current
    /// formation.
    /// </summary>
    private void OnSquadEdited(params object[] param)
    {
        foreach(GameObject obj in m_unitdisplay)
        {
			Destroy(obj);
        }
        m_unitdisplay.Clear();
        ++m_loadGeneration;
        UpdateTeamSquad();
    }
    #endregion

    void Test()
    {
        for(int i = 0; i < 5; ++i)
        {
            // Fills TestData with five locked units, IDs 0–4 and unit_id 200–204.
            TestData.Add(new Unit() { ID = (UInt32)i, unit_id = (UInt32)(200+i), is_locked = true});
        }
    }


    /// <summary>
    /// Loads a texture by name from Resources/Textures/UnitUIFrame and applies it pixel-perfect; a
    /// missing texture falls back to icon_blue from Textures/UnitFull.
    /// </summary>
    void LoadTexture(UITexture tex,  string pathname)
    {
		tex.enabled = true;
        string path = "Textures/UnitUIFrame/" + pathname;
		Texture mapping = Resources.Load<Texture> (path);
		if (tex != null) 
		{
			if (mapping == null)
			{
				D.Warn ("you have try to load unvalid unit object!!! system force it to load unit object 1");
				pathname = "icon_blue";
				path = "Textures/UnitFull/" + pathname;
				mapping = Resources.Load<Texture> (path);
			}
            tex.SetTexture(mapping);
			tex.MakePixelPerfect ();
		}
    }

    

    void LoadPrefab(Transform parent, Unit unit)
    {
        if (m_dispparent == null)
        {
            D.Error("Parent not found");
            return;
        }
        // Runs as a task because the prefab may first have to be loaded through UnitAssetService.
        this.StartTask(_LoadPrefab(parent, unit));
    }
    private IEnumerator _LoadPrefab(Transform parent, Unit unit)
    {
		// Captured before any wait so the result can be discarded if the slots were rebuilt or the
		// panel disabled in the meantime.
		int generation = m_loadGeneration;
		GameObject prefab = unit.GetFullUnitPrefab();
		if (prefab == null) {
			UnitAssetService assetservice = Service.Get<UnitAssetService> ();
			yield return this.StartTask (assetservice.loadSingleUnitFlow (unit.unit_id, UnitBundleLoader.UNIT_ASSET_TYPE.NB)).UntilDone;
		}
		
		// The generation changed and the objects list was cleared, so spawning now would add a
		// unit from the old squad next to the rebuilt slots.
		if (generation != m_loadGeneration)
			yield break;
		// Read again after the load task completes; still null means the asset flow did not
		// provide it.
		prefab = unit.GetFullUnitPrefab();
        if (prefab == null)
        {
            D.Error("Animation cannot be found");
        }
        else
        {
            GameObject unit_object = (GameObject)GameObject.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		    unit_object.SetActive(true);
            unit_object.transform.parent = parent;

            PrefabAnchorPoint anchorpoint = unit_object.GetComponent<PrefabAnchorPoint>();
            if (anchorpoint != null)
            {
				// PrefabAnchorPoint supplies a per-prefab scale and offset inside the slot parent;
				// without it, the transform stays as Instantiate and reparenting left it.
				unit_object.transform.localScale = new Vector3(anchorpoint.scaleX, anchorpoint.scaleY, 1);
				unit_object.transform.localPosition = new Vector3(anchorpoint.x, anchorpoint.y, 0);
            }

            // Tracked so OnDisable and OnSquadEdited can destroy it.
            m_unitdisplay.Add(unit_object);

			// Puts the whole hierarchy on the slot parent's layer.
			GameUtility.SetLayerRecursively(unit_object, (BH6Constants.GameLayer)parent.gameObject.layer);

            // prevent fx from spawning, dirty fix
            GameUtility.DisableAllFx();
        }
    }

    /// <summary>
    /// First resets every formation slot (logo hidden, background gray, bar hidden), then fills one
    /// slot per formation entry, so the formation must not be longer than the serialized slot
    /// arrays. A null entry gets a gray frame and its m_bgpath background; a unit gets its
    /// m_bgpath2 background, element colors, logo and a spawned prefab.
    /// </summary>
    public void UpdateTeamSquad()
    {
        GamePlayer gameplayer = GameUtility.GetGamePlayer();
        m_squaddata = gameplayer.GetActiveFormation(gameplayer.curr_formation_id);
        for(int i = 0; i < BH6Constants.FORMATION_SIZE; ++i)
        {
            m_logo[i].enabled = false;
            m_background[i].color = F_GRAY;
            if(m_tvbar[i] != null)
            {
                m_tvbar[i].SetActive(false);
            }  
        }

        for (int i = 0; i < m_squaddata.Count; ++i)
        {
            Unit unit = m_squaddata[i];
			if (unit == null) {
                m_frame[i].color = F_GRAY;

				LoadTexture(m_background[i], m_bgpath[i]);
				continue;
			}
		
			LoadTexture(m_background[i], m_bgpath2[i]);
        
            // An element outside these five keeps the reset logo, bar and gray background and the
            // previous frame tint, but its prefab is still spawned.
            switch (unit.getMetaUnit().UnitElement)
            {
                case MUnit.enumUnitElement.eBLUE:
                    // color
                    m_frame[i].color = F_BLUE;
                    m_background[i].color = F_BLUE;

                    LoadTexture(m_logo[i], "icon_blue");

                    m_tvbar[i].SetActive(true);
                    m_tvbar[i].GetComponentInChildren<UITexture>().color = F_BLUE;// color text
                    break;
                case MUnit.enumUnitElement.eGREEN:
                    // color
                    m_frame[i].color = F_GREEN;
                    m_background[i].color = F_GREEN;

                    LoadTexture(m_logo[i], "icon_green");

                    m_tvbar[i].SetActive(true);
                    m_tvbar[i].GetComponentInChildren<UITexture>().color = F_GREEN;// color text
                    break;
                case MUnit.enumUnitElement.ePURPLE:
                    // color
                    m_frame[i].color = F_PURPLE;
                    m_background[i].color = F_PURPLE;

                    LoadTexture(m_logo[i],"icon_purple");

                    m_tvbar[i].SetActive(true);
                    m_tvbar[i].GetComponentInChildren<UITexture>().color = F_PURPLE;// color text
                    break;
                case MUnit.enumUnitElement.eRED:
                    // color
                    m_frame[i].color = F_RED;
                    m_background[i].color = F_RED;

                    LoadTexture(m_logo[i],"icon_red");

                    m_tvbar[i].SetActive(true);
                    m_tvbar[i].GetComponentInChildren<UITexture>().color = F_RED;// color text
                    break;
                case MUnit.enumUnitElement.eYELLOW:
                    // color
                    m_frame[i].color = F_YELLOW;
                    m_background[i].color = F_YELLOW;

                    LoadTexture(m_logo[i],"icon_yellow");

                    m_tvbar[i].SetActive(true);
                    m_tvbar[i].GetComponentInChildren<UITexture>().color = F_YELLOW;// color text
                    break;
            }

            LoadPrefab(m_dispparent[i], m_squaddata[i]);
        }
    }

    /// <summary>
    /// Expects m_box to hold at least FORMATION_SIZE colliders.
    /// </summary>
    private void SetColliders(bool value)
    {
        for (int i = 0; i < BH6Constants.FORMATION_SIZE; ++i)
        {
            m_box[i].enabled = value;
        }
    }

    /// <summary>
    /// data[0] is a Vector2 drag delta, and only its y is used. Passing the top or the lowered
    /// limit snaps there only when the panel changes side; if it is already on that side, the move
    /// is ignored. Otherwise the panel follows the drag and the delta is recorded. With top 0 and
    /// m_limit 200, a drag reaching -210 while up snaps to -200 and enables colliders.
    /// </summary>
    void OnDragPressed(params object[] data)
    {
        float value = ((Vector2)data[0]).y;
        Vector3 newpos = transform.localPosition;
        Vector3 origpos = transform.localPosition;
        newpos.y += value;

        if (newpos.y >= topPosition.y)
        {
            if (m_up == false)
            {
                SetColliders(false);
                m_up = true;
                // Start and end are equal, so Slide snaps at once; this clears isMoving, and the
                // release then starts no second slide.
                this.StartTask(Slide(topPosition, topPosition));
            }
        }
        else if (newpos.y <= (topPosition.y - m_limit))
        {
            if (m_up == true)
            {
                SetColliders(true);
                m_up = false;
                this.StartTask(Slide(topPosition + new Vector3(0f, -m_limit, 0f), topPosition + new Vector3(0f, -m_limit, 0f)));
            }
        }
        else
        {
            isMoving = true;
            transform.localPosition = newpos;

            // Keeps the queue at five entries, so the release judges only the latest movement.
            if (m_Deltas.Count >= 5)
            {
                m_Deltas.Dequeue();
            }
            m_Deltas.Enqueue(value);
        }

    }

    /// <summary>
    /// Acts only if the drag moved the panel freely. A sum of +3 goes up and -3 goes down; a sum
    /// within ±1 falls back to position, so with top 0 and m_limit 200 a panel at -80, above the
    /// -100 midpoint, returns up.
    /// </summary>
    void OnDragEnded(params object[] data)
    {
        if (isMoving)
        {
            Debug.Log("End Drag");
            float deltaSum = 0f;
            foreach (float delta in m_Deltas)
            {
                deltaSum += delta;
            }

            if (deltaSum > m_threshold)
            {
                dragUp = true;
            }
            else if (deltaSum < -m_threshold)
            {
                dragUp = false;
            }
            else
            {
                dragUp = transform.localPosition.y > (topPosition.y - m_limit / 2f);
            }
            // Set before the slide so snap flips m_Image for the chosen side.
            m_up = dragUp;
            SetColliders(!dragUp);
            Vector3 endPos = dragUp ? topPosition : topPosition + new Vector3(0f, -m_limit, 0f);
            // A fast flick, with a summed delta magnitude over 50, jumps straight to the end.
            this.StartTask(Slide(transform.localPosition, endPos, Mathf.Abs(deltaSum) > m_largeMovementThreshold));
        }
        // Cleared even when the release did not move the panel, so the next drag starts fresh.
        m_Deltas.Clear();
    }

    /// <summary>
    /// Toggles: slides down when up and up when down.
    /// </summary>
    private void MoveSlider()
    {
        MoveSlider(!m_up);
    }

    /// <summary>
    /// Ignored while a slide or drag is in progress; isMoving is set here at once, so repeated
    /// calls are rejected until snap.
    /// </summary>
    public void MoveSlider(bool bMoveUp)
    {
        if (!m_reached || isMoving)
            return;

        isMoving = true;
        Vector3 startPos = transform.localPosition;
        Vector3 endPos;

        if (bMoveUp == true)
        {
            endPos = topPosition;
            SetColliders(false);
            m_up = true;

        }
        else
        {
            endPos = topPosition + new Vector3(0f, -m_limit, 0f);
            SetColliders(true);
            m_up = false;
        }

        this.StartTask(Slide(startPos, endPos));
    }

    void RegisterHandler()
    {
        Service.Get<HUDService>().InitSquadHandler(this);
    }

    public void SetCamDepth(int depth)
    {
        m_camera.depth = depth;
    }

    #region Properties
    /// <summary>
    /// True from a free drag or a MoveSlider call until snap ends the slide.
    /// </summary>
    public bool IsSquadFrameMoving
    {
        get { return isMoving; }
    }
    #endregion

    public void EnableMoveButton(bool bEnable)
    {
        // Shows or hides m_Image, the object that snap flips.
        m_Image.gameObject.SetActive(bEnable);
    }

	public void EnableSquadFrame(bool bEnable)
	{
	    m_root.SetActive(bEnable);
	}
}
