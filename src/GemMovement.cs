// Moves a gem to its board cell as a task (the task-based refill drops gems with it).
using UnityEngine;
using System.Collections;

/// <summary>
/// The gem falls at PuzzleConstants._gemDropSpeed world units per second and is InTransition until it
/// lands exactly on the target.
/// </summary>
public class GemMovement : MonoBehaviour
{
	public EvbeDor.Task generateTask(Vector3 target)
	{
		return new EvbeDor.Task(this, MoveTo(target));
	}

	private IEnumerator MoveTo(Vector3 target)
	{
		Tile tile = GetComponent<Tile>();
		if (tile != null)
		{
			tile.InTransition = true;
		}
		float speed = Mathf.Max(0.01f, PuzzleConstants.Instance._gemDropSpeed);
		while (transform.position != target)
		{
			transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			yield return null;
		}
		if (tile != null)
		{
			tile.InTransition = false;
			tile.Moved = false;
		}
	}
}
