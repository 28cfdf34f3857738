/*
 * Pages a UIPanel's content sideways one cell at a time. Press records where the content started
 * and the plane the pointer is projected onto, and Drag moves the content along the pointer's path
 * across that plane. Release raises the static onDragFinished, which every enabled instance
 * handles in DragFinished: it uses drag time and distance to choose a cell count and a target.
 * MoveTo then animates to that target and raises MOVE_END with the signed count. While it runs,
 * m_updating makes Press, Drag and any further MoveTo return early, and m_moveCount tracks the
 * current cell.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityExtensions;

/// <summary>
/// Allows you to drag an object around.
/// </summary>
[RequireComponent(typeof(UIPanel))]
[ExecuteInEditMode]
public class DragSnapHandler : IgnoreTimeScale
{
    /// <summary>
    /// Values a caller can choose from; the code shown here never reads them.
    /// </summary>
    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }


    public delegate void OnDragFinished();
    //Call Back when Drag Started
    public delegate void OnDragStarted();

    /// <summary>
    /// Static events and delegates are shared by every instance, so a handler added by one instance
    /// hears events raised by any of them.
    /// </summary>
    public static event Action OnThemeChanged;
    public static OnDragStarted onDragStarted;
    public static OnDragFinished onDragFinished;
    public static event GalnovoAction MOVE_END;

    /// <summary>
    /// Number of cells. At zero, DragFinished skips all range checks on m_moveCount.
    /// </summary>
    public int m_listsize;


	//******************CUSTOMIZED */
    public Vector3 m_scale = Vector3.one;
    /// <summary>
    /// Drag tuning. A press shorter than m_fastDragTime seconds counts as a fast drag, which needs
    /// m_fastDragDis to move m_fastMoveNum cells; a slower one needs m_moveDragDis to move one
    /// cell. Each cell is m_moveCellDis wide.
    /// </summary>
    public float m_momentumAmount = 35;
    public float m_fastDragTime = 0.1f;
    public int m_fastDragDis = 125;
    public int m_fastMoveNum = 1;
    public int m_moveDragDis = 50;
    public int m_moveCellDis = 570;	
    public float m_dragMoveSpeed = 7.5f;
    public bool restrictWithinPanel = false;

	private Transform m_trans;
    private UIPanel m_panel;

    private Vector3 m_momentum = Vector3.zero;

    private Plane m_plane;
    private Vector3 m_lastPos;
    /// <summary>
    /// Cleared by Press so that the next read of bounds measures the widgets again.
    /// </summary>
    private bool m_calculatedBounds = true;
    /// <summary>
    /// Local position the snap targets are measured from. It is set on press and, during MoveTo,
    /// follows the content every frame.
    /// </summary>
    private Vector3 m_startRealPos;
    private Vector3 m_startPos;
    private int featurelistItemH;
    private bool m_pressed;
    private Bounds m_bounds;
    private bool m_shouldMove;
    public bool m_updating;
	
	//**********CUSTOMIZED */
    private Vector2 m_dragStartOffset = Vector2.zero;
    private bool m_dragStarted = false;
    public bool m_smoothDragStart = true;
    private float m_dragTime = 0;
    /// <summary>
    /// Index of the current cell. DragFinished changes it, and outside callers may also set it
    /// directly.
    /// </summary>
    public int m_moveCount = 0;

    /// <summary>
    /// Measured lazily from the child widgets, then widened by 97 units on both x sides.
    /// </summary>
    public Bounds bounds
    {
        get
        {
            if (!m_calculatedBounds)
            {
                m_calculatedBounds = true;
                m_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_trans, m_trans);
                m_bounds.min = new Vector3(m_bounds.min.x - 97, m_bounds.min.y, m_bounds.min.z);
                m_bounds.max = new Vector3(m_bounds.max.x + 97, m_bounds.max.y, m_bounds.max.z);
            }
            return m_bounds;
        }
    }

    /// <summary>
    /// True when the content bounds reach past the clip rectangle on an axis whose m_scale
    /// component is nonzero. Example: a clip centred at x 0 and 640 wide gives hw 320, so a bounds
    /// minimum of -400 (below -320) returns true.
    /// </summary>
    private bool shouldMove
    {
        get
        {
            if (m_panel == null) m_panel = GetComponent<UIPanel>();
            Vector4 clip = m_panel.clipRange;
            Bounds b = bounds;
            float hw = clip.z * 0.5f;
            float hh = clip.w * 0.5f;

            if (!Mathf.Approximately(m_scale.x, 0f))
            {
                if (b.min.x < clip.x - hw) return true;
                if (b.max.x > clip.x + hw) return true;
            }

            if (!Mathf.Approximately(m_scale.y, 0f))
            {
                if (b.min.y < clip.y - hh) return true;
                if (b.max.y > clip.y + hh) return true;
            }
            return false;
        }
    }


    public Vector3 currentMomentum
    {
        get { return m_momentum; }
        set { m_momentum = value; }
    }

    /// <summary>
    /// Each instance subscribes to the shared static delegate, so releasing any instance runs
    /// DragFinished on every enabled one.
    /// </summary>
    protected override void OnEnable()
    {
        //Attach Event
        onDragFinished += new OnDragFinished(DragFinished);
    }

    void OnDisable()
    {
        //Remove Event.
        onDragFinished -= new OnDragFinished(DragFinished);
    }

    void Awake() 
    {
        m_trans = transform;
        m_panel = GetComponent<UIPanel>();
    }

    /// <summary>
    /// Animates index cells to the left of the current position and waits for it to finish. It
    /// leaves m_moveCount unchanged, so the caller must update it.
    /// </summary>
    public IEnumerator Move( int index)
    {
        yield return this.StartTask( MoveTo((m_trans.localPosition - new Vector3(m_moveCellDis, 0, 0) * index), index)).UntilDone;
    }

	// m_fastDragDis = how far you have to drag 
    public void DragFinished()
    {
        // Negative x means the content was pulled left, which advances to the next cell (positive
        // count).
        Vector3 offset = m_trans.localPosition - m_startRealPos;



        int number = 0;
        // Example with defaults: a 0.3 s drag of -60 passes -50, so the target is one cell left. A
        // 0.05 s drag of -80 is fast but short of -125, so it snaps back.
        if (m_dragTime >= m_fastDragTime)//Normal Draging
        {
            if (offset.x <= -m_moveDragDis)
            {
                number = 1;//Set right
                if (m_listsize > 0 && m_moveCount + 1 < m_listsize || m_listsize == 0)
                {
                    m_moveCount++;
                    this.StartTask(MoveTo((m_startRealPos - new Vector3(m_moveCellDis, 0, 0)), number));
                }
                else
                {
                    this.StartTask(MoveTo(m_startRealPos, 0));//Bounce like iphone
                }

            }
            else if (offset.x >= m_moveDragDis)
            {
                number = -1;//Set left
                if (m_listsize > 0 && m_moveCount - 1 >= 0 || m_listsize == 0)
                {
                    m_moveCount--;
                    this.StartTask(MoveTo((m_startRealPos + new Vector3(m_moveCellDis, 0, 0)), number));
                }
                else
                {
                    this.StartTask(MoveTo(m_startRealPos, 0));//Bounce like iphone
                }

            }
            else
            {
                this.StartTask(MoveTo(m_startRealPos, 0));
            }

        }
        else//Fast Draging
        {
            if (offset.x <= -m_fastDragDis)//Set right
            {
                if (m_listsize > 0 && m_moveCount + m_fastMoveNum < m_listsize || m_listsize == 0)
                {
                    m_moveCount += m_fastMoveNum;
                    this.StartTask(MoveTo((m_startRealPos - new Vector3((m_moveCellDis * m_fastMoveNum), 0, 0)), m_fastMoveNum));
                }
                else
                {
                    this.StartTask(MoveTo(m_startRealPos, 0));//Bounce like iphone
                }

            }
            else if (offset.x >= m_fastDragDis)
            {
                //Set left
                if (m_listsize > 0 && m_moveCount - m_fastMoveNum >= 0 || m_listsize == 0)
                {
                    m_moveCount -= m_fastMoveNum;
                    this.StartTask(MoveTo((m_startRealPos + new Vector3((m_moveCellDis * m_fastMoveNum), 0, 0)), -m_fastMoveNum));
                }
                else
                {
                    this.StartTask(MoveTo(m_startRealPos, 0));//Bounce like iphone
                }

            }
            else
            {
                this.StartTask(MoveTo(m_startRealPos, 0));
            }
        }
        // Resetting here means the next press starts timing from zero.
        m_dragTime = 0;
    }

    public void Press(bool pressed)
    {
        // Setting m_updating makes presses inside an animation get ignored.
        if (!enabled || !gameObject.activeInHierarchy || m_updating)
            return;
		
		//Resets the drag startoffset
        if (m_smoothDragStart && pressed)
        {
            m_dragStarted = false;
            m_dragStartOffset = Vector2.zero;
        }

        // Bounds are measured again here, because the content may have changed since the last
        // press.
        m_calculatedBounds = false;
        m_shouldMove = shouldMove;
        // With nothing to scroll, the press is dropped before m_pressed changes, so no drag events
        // fire and no drag time accumulates.
        if (!m_shouldMove) return;
        m_pressed = pressed;

        if (pressed)
        {
            // Remove all momentum on press
            m_momentum = Vector3.zero;

            // Store the plane that's used to convert mouse position to 3D world position
            m_lastPos = UICamera.lastHit.point;
            m_plane = new Plane(m_trans.rotation * Vector3.back, m_lastPos);

            // Record the initial real local position
            m_startRealPos = m_trans.localPosition;


            // The press duration is counted in Update while m_pressed is set, and DragFinished
            // reads it to tell fast drags from slow ones.
            m_dragTime = 0;

            if (DragSnapHandler.onDragStarted != null) DragSnapHandler.onDragStarted();
        }
        else if (DragSnapHandler.onDragFinished != null)
        {
            DragSnapHandler.onDragFinished();
        }
    }

    public void Drag(Vector2 delta)
    {
	

        // m_shouldMove comes from the last Press, so a drag that was refused at press time stays
        // refused.
        if (!enabled || !gameObject.activeInHierarchy || !m_shouldMove || m_updating)
            return;

        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

        // The first drag event stores the pointer's total movement since the press. Later
        // positions are shifted back by that amount, so the content does not jump by the distance
        // covered before dragging started.
        if (m_smoothDragStart && !m_dragStarted)
        {
            m_dragStarted = true;
            m_dragStartOffset = UICamera.currentTouch.totalDelta;
        }

        Ray ray = m_smoothDragStart ?
		UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - m_dragStartOffset) :
		 UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

        float dist = 0f;
		
		
        if (m_plane.Raycast(ray, out dist))//Check Raycast
        {
            Vector3 currentPos = ray.GetPoint(dist);
            // This is the world-space step since the last event, and it is measured on the plane
            // stored at press.
            Vector3 offset = currentPos - m_lastPos;
            m_lastPos = currentPos;

            if (offset.x != 0f || offset.y != 0f)
            {
                // The offset is moved into local space, scaled per axis by m_scale so an axis with
                // zero scale is locked, and moved back to world space.
                offset = m_trans.InverseTransformDirection(offset);
                offset.Scale(m_scale);
                offset = m_trans.TransformDirection(offset);
            }

            // Adjust the momentum
            m_momentum = Vector3.Lerp(m_momentum, m_momentum + offset * (0.01f * m_momentumAmount), 0.67f);
			Vector3 constraint = m_panel.CalculateConstrainOffset(bounds.min, bounds.max);     
			
			// While the panel reports a nonzero constrain offset, content moves by half the
			// pointer offset, and momentum is halved with it. Otherwise it follows the pointer.
			if (constraint.magnitude > 0.001f)
            {
                MoveAbsolute(offset * 0.5f);
                m_momentum *= 0.5f;
            }
            else
            {
                MoveAbsolute(offset);
            }
        }
    }
	
   
	//Move Relative relative значит вы будите перемещать с "+" и "-"
    void MoveRelative(Vector3 relative)
    {
        // Shifts the content and moves the clip range the opposite way by the same amount, so the
        // clipped window stays where it is on screen.
        m_trans.localPosition += relative;
        Vector4 co = m_panel.clipRange;
        co.x -= relative.x;
        co.y -= relative.y;
        m_panel.clipRange = co;
    }

	//Move Absolute absolute перемещает из актуального в релативного.
    void MoveAbsolute(Vector3 absolute)
    {
        // Subtracting the transformed origin removes translation, leaving the world offset as a
        // local-space vector.
        Vector3 a = m_trans.InverseTransformPoint(absolute);
        Vector3 b = m_trans.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }

    void OnPress(bool pressed) { Press(pressed); }
    void OnDrag(Vector2 delta) { Drag(delta); }

    void Update()
    {
        if (m_pressed)
        {
            // Counts time only while the pointer is held.
            m_dragTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Moves the transform directly by -moveNum cells. Speed is five times the total distance per
    /// second, so the move takes about 0.2 s, and the last step is clamped to land exactly on the
    /// target.
    /// </summary>
    IEnumerator InitPosCoroutine(int moveNum)
    {
        float distanceToMove = -moveNum * m_moveCellDis;
        float speed = distanceToMove * 5;
        float distanceMoved = 0;
        while (Mathf.Abs(distanceMoved) < Mathf.Abs(distanceToMove))
        {
            float delta = speed * Time.deltaTime;
            if (Mathf.Abs(distanceMoved + delta) < Mathf.Abs(distanceToMove))
            {
                transform.localPosition += new Vector3(delta, 0, 0);
                distanceMoved += delta;
            }
            else
            {
                transform.localPosition += new Vector3((distanceToMove - distanceMoved), 0, 0);
                distanceMoved = distanceToMove;
            }
            yield return null;
        }
    }
	
    IEnumerator MoveTo(Vector3 targetPosition, int moveNum)
    {
        // If a move is already running, the new one does not start at all.
        if (m_updating) yield break;

		D.Warn("Moving");

        m_updating = true;
        // Speed is the starting distance times m_dragMoveSpeed, divided by the cell count.
        // Example: one cell of 570 at 7.5 gives 4275 units/s, which is about 0.13 s per cell.
        float speed = 0;
        if (moveNum == 0)
        {
            speed = (targetPosition.x - m_trans.localPosition.x) * m_dragMoveSpeed;
        }
        else
        {
            speed = (targetPosition.x - m_trans.localPosition.x) * m_dragMoveSpeed / Mathf.Abs(moveNum);
        }
        while (m_trans.localPosition.x != targetPosition.x)
        {
            float delta = speed * Time.deltaTime;
            // The last step lands exactly on the target x, which lets the loop's inequality test
            // end.
            if (Mathf.Abs(targetPosition.x - m_trans.localPosition.x) < Mathf.Abs(delta))
            {
                MoveRelative(new Vector3(targetPosition.x - m_trans.localPosition.x, 0, 0));
            }
            else
            {
                MoveRelative(new Vector3(delta, 0, 0));
            }
            // Keeping the start position in step means a drag that begins right after the move
            // measures from where the content actually is.
            m_startRealPos = m_trans.localPosition;
			
			//Process of moving over. 
            yield return null;
        }

        // MOVE_END is raised only for real cell changes, not for snap-backs.
        if (moveNum != 0) 
		{
            DelegateExtensions.InvokeEvent(MOVE_END, moveNum);
		}
        else m_updating = false;

        m_updating = false;


    }
	
    /// <summary>
    /// Clears m_updating, which lets presses, drags and moves through again.
    /// </summary>
    private void OnAbleToScrollAgain(object[] param)
    {
        m_updating = false;
    }
}
