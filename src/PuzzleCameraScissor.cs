/*
 * Crops a camera's view to a screen sub-rectangle while keeping the scene laid out as it would be
 * full screen; before each render, Scissor sets the crop height from the parent's
 * PuzzleAspectRatio.
 */
using UnityEngine;
using System.Collections;

 
using System.Collections.Generic;

/// <summary>
/// Sorts tiles by Y descending, then X ascending, so (0,2) comes before (5,1).
/// </summary>
class SortByPosition : IComparer<GameObject>
	{
	public SortByPosition() {}
 
		public int Compare(GameObject lhs, GameObject rhs) {
			int currx1 = lhs.GetComponent<Tile>().X;
			int curry1 = lhs.GetComponent<Tile>().Y;
			int currx2 = rhs.GetComponent<Tile>().X;
			int curry2 = rhs.GetComponent<Tile>().Y;
			
			if(curry1 < curry2 ) return 1;
			
			if(curry1 == curry2 )
			{
				if(currx1 < currx2) return -1;
				else if(currx1 > currx2) return 1;
				else return 0;
			}
			
			return -1;
		}
	}
 
public class Scissor : MonoBehaviour
{
	public Rect scissorRect = new Rect(0f, 0f, 2f, 0.57f);
 
	/// <summary>
	/// Clamps r into the 0..1 viewport, then rescales and shifts the full-view projection so the
	/// sub-rect shows its own part of the image: with x 0 and width 0.5, full-view x -1..0 maps to
	/// -1..1.
	/// </summary>
	public static void SetScissorRect(Camera cam, Rect r) {
		// A negative x trims the width, so x -0.2 with width 0.5 becomes x 0 with width 0.3.
		if (r.x < 0) {
			r.width += r.x;
			r.x = 0;
		}
 
		if (r.y < 0) {
			r.height += r.y;
			r.y = 0;
		}
 
		r.width = Mathf.Min(1 - r.x, r.width);
		r.height = Mathf.Min(1 - r.y, r.height);
 
		// store old projection matrix
		cam.rect = new Rect(0f, 0f, 1f, 1f);
		cam.ResetProjectionMatrix();
		Matrix4x4 oldp = cam.projectionMatrix;
 
		cam.rect = r; 
		Matrix4x4 scaleMatrix = Matrix4x4.TRS(new Vector3(r.x, r.y, 0),Quaternion.identity,
			new Vector3(r.width,r.height,1));
		Matrix4x4 scaleInvMatrix = Matrix4x4.TRS(new Vector3(1.0f/r.width-1, 1.0f/r.height-1, 0), 
			Quaternion.identity, new Vector3(1.0f/r.width, 1.0f/r.height, 1));
		Matrix4x4 translationMatrix = Matrix4x4.TRS(new Vector3(-r.x * 2.0f / r.width, -r.y * 2.0f / r.height, 0), Quaternion.identity, Vector3.one);
		cam.projectionMatrix = translationMatrix * scaleInvMatrix * oldp;  
	}
 
	void OnPreRender() {
		float AROffset = this.transform.parent.GetComponent<PuzzleAspectRatio>().AROffset;
		scissorRect.height = AROffset * 0.56f;
 
		SetScissorRect(camera, scissorRect);
	}
}
