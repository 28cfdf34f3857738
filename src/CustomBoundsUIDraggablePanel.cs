/*
 * A UIDraggablePanel that carries a settable centre and size and exposes them as a Bounds value.
 */
using UnityEngine;

public class CustomBoundsUIDraggablePanel : UIDraggablePanel
{

    private Vector3 mBoundsSize = Vector3.zero;
    private Vector3 mBoundsCenter = Vector3.zero;

    public Vector3 BoundsSize
    {
        get
        {
            return mBoundsSize;
        }
        set
        {
            mBoundsSize = value;
        }
    }


    public Vector3 BoundsCenter
    {
        get
        {
            return mBoundsCenter;
        }
        set
        {
            mBoundsCenter = value;
        }
    }

    /// <summary>
    /// A new Bounds is built on each read from the two stored vectors; both start at zero, giving a
    /// zero-size box at the origin.
    /// </summary>
    public Bounds bounds
    {
        get
        {
            return new Bounds(mBoundsCenter, mBoundsSize);
        }
    }
}
