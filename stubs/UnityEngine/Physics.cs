// Stand-in for the engine's collider holders, hit records and 2D ray casts. There is no physics: colliders keep
// their shape and enabled state, and a 2D ray cast hits nothing.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// World-space box around the collider.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}
	}

	// A 3D hit as the engine reports it; point, normal and distance can be set by whoever fills one.
	public struct RaycastHit
	{
		internal Collider m_collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
	}

	public struct RaycastHit2D
	{
		Transform m_transform;
		Vector2 m_point;
		float m_distance;

		public Transform transform { get { return m_transform; } }
		public Vector2 point { get { return m_point; } }
		public float distance { get { return m_distance; } }
	}

	public class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		// No 2D colliders exist here, so nothing is hit: the result's transform is null.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D(); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }
	}
}
