/*
 * Holds a 2D position and scale, returning them as Vector3s with position z 0 and scale z 1.
 */
using UnityEngine;

public class PrefabAnchorPoint : MonoBehaviour
{
    public float x;
    public float y;
    public float scaleX;
    public float scaleY;
    
    public Vector3 Scale
    {
        get
        {
            return new Vector3(scaleX, scaleY, 1);
        }
    }

    public Vector3 Position
    {
        get
        {
            return new Vector3(x, y, 0);
        }
    }
    
}
