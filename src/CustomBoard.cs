// A scripted board (tutorials): the gems each column receives, in order, before random ones.
using UnityEngine;

/// <summary>
/// columns[i] holds column i's gems as children, first to fall first. GetGemAtColumn hands out the
/// next one (the caller re-parents it onto the board, which takes it out of the queue); null once the
/// column's queue is empty, when the board falls back to random gems.
/// </summary>
public class CustomBoard : MonoBehaviour
{
	public Transform[] columns;

	public Transform GetGemAtColumn(int column)
	{
		if (columns == null || column < 0 || column >= columns.Length || columns[column] == null)
		{
			return null;
		}
		Transform queue = columns[column];
		if (queue.childCount == 0)
		{
			return null;
		}
		Transform gem = queue.GetChild(0);
		gem.parent = null;
		gem.gameObject.SetActive(true);
		return gem;
	}
}
