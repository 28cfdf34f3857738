/*
 * Lets the player drag a clipped UIPanel sideways and, on release, animates it so it settles on a
 * whole number of cells of width m_moveCellDis. Press records the start position, Drag moves the
 * content along a plane under the pointer, and releasing calls onDragFinished, which OnEnable
 * wires to DragFinished. DragFinished picks a target, and the MoveTo coroutine glides there while
 * m_updating blocks further presses and drags. When a move ends at least one cell away, the static
 * OnThemeChanged event is raised.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

[ExecuteInEditMode]
[RequireComponent(typeof(UIPanel))]
public class DragMachineHandler : IgnoreTimeScale {


    private Transform m_trans;

	private UIPanel m_panel;

	private Plane m_plane;

	private Vector3 m_lastPos;
	
	/// <summary>
	/// Local position at press; DragFinished measures the drag from here, and MoveTo keeps it
	/// updated each frame.
	/// </summary>
	private Vector3 m_startRealPos;

	private Vector3 m_startPos;
	
	private int featurelistItemH;

	private bool m_pressed;

	private bool m_calculatedBounds = true;

	private Bounds m_bounds;

	private Vector3 m_momentum = Vector3.zero;

	private Vector2 m_dragStartOffset = Vector2.zero;

	private bool m_shouldMove;

	/// <summary>
	/// True while MoveTo animates; Press and Drag ignore all input while it is set.
	/// </summary>
	public bool m_updating = false;
	
	private bool m_dragStarted;
	
	private float m_dragTime;
	
	private float m_totalTitleDragedOffest = 0;

	#region Inspector settings

	/// <summary>
	/// Per-axis drag multiplier applied in local space; a zero component locks that axis and also
	/// stops it counting in shouldMove.
	/// </summary>
	public Vector3 m_scale = Vector3.one;

	public float m_momentumAmount = 35f;

	//拖动小于这个时间，就是快速拖动
	public float m_fastDragTime = 0.1f;
	
	public int m_fastDragDis = 125;
	
	public int m_fastMoveNum = 1;
	
	public int m_moveDragDis = 50;

	/// <summary>
	/// Width of one cell in local units; every snap target is a multiple of it.
	/// </summary>
	public int m_moveCellDis = 570;

	public float m_dragMoveSpeed = 7.5f;

	public bool m_smoothDragStart = true;

	#endregion Inspector settings

	public delegate void OnDragFinished ();

	public OnDragFinished onDragFinished;


	public bool restrictWithinPanel = false;

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	private int m_moveIndex = 1;
	private int m_maxDistricts = 3;
	
	public static event System.Action OnThemeChanged;

	/// <summary>
	/// Current momentum, exposed just in case it's needed.
	/// </summary>
	
	public Vector3 currentMomentum
	{
		get { return m_momentum; }
		set { m_momentum = value; }
	}

	protected  override void OnEnable ()
	{
		// Subscribing here makes a release in Press run DragFinished; OnDisable removes it again
		// so it is not added twice.
		onDragFinished += DragFinished;
	}

	private void OnDisable ()
	{
		onDragFinished -= DragFinished;	
	}

	void OnGUI ()
	{
	}

	/// <summary>
	/// Bounds used for drag purposes. Unscaled and uncropped.
	/// </summary>

	public Bounds bounds
	{
		get
		{
			// Recomputed lazily only after Press clears m_calculatedBounds, then widened by 97
			// units on each horizontal side.
			if (!m_calculatedBounds)
			{
				m_calculatedBounds = true;
				m_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_trans, m_trans);

				m_bounds.min = new Vector3(m_bounds.min.x - 97f, m_bounds.min.y, m_bounds.min.z);
				m_bounds.max = new Vector3(m_bounds.max.x + 97f, m_bounds.min.y, m_bounds.min.z);
			}
			return m_bounds;
		}
	}

	/// <summary>
	/// Determine if horizontal and/or vertical dragging is allowed.
	/// </summary>

	private bool shouldMove
	{
		get
		{
			if (m_panel == null) m_panel = GetComponent<UIPanel>();

			Vector4 clip = m_panel.clipRange;
			Bounds b = bounds;

			float hx = clip.z * 0.5f;
			float hy = clip.w * 0.5f;

			if (!Mathf.Approximately(m_scale.x, 0f))
			{
				// clip.x and clip.y are the clip centre and z and w its size, so this tests
				// whether content reaches past either edge.
				if (b.min.x < clip.x - hx) return true;
				if (b.max.x > clip.x + hx) return true;
			}

			if (!Mathf.Approximately(m_scale.y, 0f))
			{
				if (b.min.y < clip.y - hy) return true;
				if (b.max.y > clip.y + hy) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Cache the transform and the panel.
	/// </summary>

	void Awake()
	{
		m_trans = transform;
		m_panel = GetComponent<UIPanel>();
	}

	/// <summary>
	/// Moves index cells from the current position (positive index moves left) and waits until
	/// MoveTo finishes.
	/// </summary>
	public IEnumerator Move(int index){
		yield return this.StartTask(MoveTo(m_trans.localPosition - new Vector3(m_moveCellDis, 0, 0) * index, index)).UntilDone;
	}
	
	//居中
	public void DragFinished(){
		
		Vector3 offset = m_trans.localPosition - m_startRealPos;

		int move = 0;

		// Slow drag: 50 units or more snaps one cell, e.g. dragTime 0.3 and offset.x -60 gives
		// move 1 and target start - 570. A shorter drag snaps back.
		if(m_dragTime >= m_fastDragTime){
			if(offset.x <= -m_moveDragDis) {
				move = 1;

				this.StartTask(MoveTo(m_startRealPos - new Vector3(m_moveCellDis, 0, 0), move));
			}
			else if(offset.x >= m_moveDragDis) {
				move = -1;

				this.StartTask(MoveTo(m_startRealPos + new Vector3(m_moveCellDis, 0, 0), move));
			}
			else
                this.StartTask(MoveTo(m_startRealPos, 0));
		}
		else{
			// Fast drag needs a longer swipe, e.g. -130 <= -125 moves m_fastMoveNum cells; a fast
			// -60 snaps back.
			if(offset.x <= -m_fastDragDis){
				this.StartTask(MoveTo(m_startRealPos - new Vector3(m_moveCellDis * m_fastMoveNum, 0, 0), m_fastMoveNum));
			}
			else if (offset.x >= m_fastDragDis){
				this.StartTask(MoveTo(m_startRealPos + new Vector3(m_moveCellDis * m_fastMoveNum, 0, 0), -m_fastMoveNum));
			}
			else
				this.StartTask(MoveTo(m_startRealPos, 0));
		}
		
		m_dragTime = 0;
	}

	/// <summary>
	/// Move the panel by the specified amount.
	/// </summary>

	void MoveRelative (Vector3 relative)
	{
		// The clip range is shifted the opposite way, so the visible window stays still while the
		// content slides under it.
		m_trans.localPosition += relative;
		
		Vector4 clip = m_panel.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		m_panel.clipRange = clip;
	}

	/// <summary>
	/// Move the panel to the specified world position.
	/// </summary>

	void MoveAbsolute (Vector3 absolute)
	{
		Vector3 a = m_trans.InverseTransformPoint(absolute);
		// Subtracting the transformed origin removes translation, turning the world offset into a
		// local one.
		Vector3 b = m_trans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>
	/// Start or finish dragging the object.
	/// </summary>

	public void Press (bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy || m_updating)
		{
			return;
		}
		
		if (m_smoothDragStart && pressed)
		{
			m_dragStarted = false;
			m_dragStartOffset = Vector2.zero;
		}

		// When the content fits inside the clip on every unlocked axis, both press and release
		// stop here, so no snap runs.
		m_calculatedBounds = false;
		m_shouldMove = shouldMove;
		if (!m_shouldMove) return;
		m_pressed = pressed;

		if (pressed)
		{
			// Remove all momentum on press
			m_momentum = Vector3.zero;
			// Remember the hit position
			m_lastPos = UICamera.lastHit.point;
			// Create the plane that the mouse will be dragging within.
			m_plane = new Plane(m_trans.rotation * Vector3.back, m_lastPos);
			m_startRealPos = m_trans.localPosition;
			
			m_dragTime = 0;
		}
		else if(onDragFinished != null)
		{
			onDragFinished();
		}
	}

	/// <summary>
	/// Drag the object along the plane.
	/// </summary>
    public void Drag (Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || !m_shouldMove || m_updating)
		{
			return;
		}
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

		// The touch's total delta at the first drag is subtracted from later positions, so the
		// content does not jump by the drag threshold.
		if (m_smoothDragStart && !m_dragStarted)
		{
			m_dragStarted = true;
			m_dragStartOffset = UICamera.currentTouch.totalDelta;
		}

		Ray ray = m_smoothDragStart 
			? UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - m_dragStartOffset)
			: UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

		float dist = 0f;
		
		if (m_plane.Raycast(ray, out dist))
		{
			Vector3 currentPos = ray.GetPoint(dist);
			Vector3 offset = currentPos - m_lastPos;
			m_lastPos = currentPos;
			
			if (offset.x != 0f || offset.y != 0f)
			{
				offset = m_trans.InverseTransformDirection(offset);
				offset.Scale(m_scale);
				offset = m_trans.TransformDirection(offset);
			}
			
			// Adjust the momentum
			m_momentum = Vector3.Lerp(m_momentum, m_momentum + offset * (0.01f * m_momentumAmount), 0.67f);
			
			// Constrain the UIPanel
			Vector3 constraint = m_panel.CalculateConstrainOffset(bounds.min, bounds.max);
			
			// If the content is outside the panel limits, only half the offset is applied, giving
			// resistance.
			if (constraint.magnitude > 0.001f) 
			{
				// Spring back into place
				MoveAbsolute(offset * 0.5f);
				m_momentum *= 0.5f;
			}
			else
			{
				MoveAbsolute(offset);

				m_totalTitleDragedOffest += offset.x;
				D.Log("m_totalOffset : " + m_totalTitleDragedOffest  + "");

			}
		}
	}

	void Update() {
		if(m_pressed)
			m_dragTime += Time.deltaTime;
	}
	
	//初始化位置
	IEnumerator InitPosCoroutine(int moveNum){
		// Moves -moveNum cells in about 0.2 s, since speed is five times the distance; it changes
		// localPosition directly without touching the clip range.
		float distanceToMove = -moveNum * m_moveCellDis;
		float speed = distanceToMove * 5;
		float distanceMoved = 0;
		while(Mathf.Abs(distanceMoved) < Mathf.Abs(distanceToMove))
		{
			float delta = speed * Time.deltaTime;
			if(Mathf.Abs(distanceMoved + delta) < Mathf.Abs(distanceToMove))
			{
				gameObject.transform.localPosition += new Vector3(delta, 0, 0);
				distanceMoved += delta;
			}
			else
			{
				gameObject.transform.localPosition += new Vector3(distanceToMove - distanceMoved, 0, 0);
				distanceMoved = distanceToMove;
			}
			yield return null;
		}
	}
	
	IEnumerator MoveTo(Vector3 targetPosition ,int moveNum)
	{
		// A second call while one is running returns at once, leaving the first to finish.
		if(m_updating)
		{
			yield break;
		}
		m_updating = true;
		
		float speed = 0;
		if(moveNum == 0){
			speed = (targetPosition.x - m_trans.localPosition.x) * m_dragMoveSpeed;
		}
		else{
			// Dividing by the cell count keeps cell moves at a constant rate: one cell gives -570
			// * 7.5 = -4275 per second, two cells -1140 * 7.5 / 2 = the same. Snapping back
			// instead takes about 1 / 7.5 s.
			speed = (targetPosition.x - m_trans.localPosition.x) * m_dragMoveSpeed / Mathf.Abs(moveNum);
		}
		
		while(m_trans.localPosition.x != targetPosition.x)
		{
			float delta = speed * Time.deltaTime;
			// The final step lands exactly on the target, so the inequality in the loop can end.
			if(Mathf.Abs(targetPosition.x - m_trans.localPosition.x) < Mathf.Abs(delta))
			{
				MoveRelative(new Vector3(targetPosition.x - m_trans.localPosition.x, 0, 0));
			}
			else
			{
				MoveRelative(new Vector3(delta, 0, 0));
			}
			
			m_startRealPos = m_trans.localPosition;
			
			yield return null;
		}
		
		if(moveNum != 0){
			DelegateExtensions.InvokeEvent(OnThemeChanged);
		}
		else{
			m_updating = false;
		}
		
		m_totalTitleDragedOffest = 0;
		m_updating = false;
	}

	private void OnAbleToScrollAgain (object[] param)
	{
		// Clears the input lock; the parameters are ignored.
		m_updating = false;
	}

}
