// A gem on the puzzle board: its colour (type), its power, its cell and its motion flags.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// PuzzleMain owns the board array and moves gems between cells; the Tile only remembers which cell
/// it stands for (SetIndices) and what state it is in. Type and power values index prefab lists
/// (_tileAssetsList, _tileOverlaysList, the burst effects and sounds), so their order is fixed.
/// </summary>
public class Tile : MonoBehaviour
{
	/// <summary>
	/// The five colours and heal (pink) come first, 0 to 5: the colours a card or an enemy can have and
	/// the ones a hyper gem can sweep.
	/// </summary>
	public enum TileType
	{
		kRed = 0,
		kBlue,
		kGreen,
		kYellow,
		kPurple,
		kPink,
		kHyper,
		kBlocker,
		kEmpty
	}

	public enum TilePower
	{
		kEmpty = 0,
		kHorizontal,
		kVertical,
		kBomb,
		kBombChild,
		kBombChildBigger,
		kHyper,
		kHeal,
		kPower
	}

	public TileType _tileType = TileType.kEmpty;
	public TilePower _power = TilePower.kEmpty;
	public int _x;
	public int _y;

	private bool m_enabled = true;

	public TileType Type
	{
		get { return _tileType; }
		set { _tileType = value; }
	}

	public TilePower Power
	{
		get { return _power; }
		set { _power = value; }
	}

	public int X
	{
		get { return _x; }
		set { _x = value; }
	}

	public int Y
	{
		get { return _y; }
		set { _y = value; }
	}

	/// <summary>When this gem bursts, a placeholder takes its cell (false once a bomb child did).</summary>
	public bool CreateEmptyGem { get; set; }
	/// <summary>The gem's own stripe, bomb or hyper effect has run, or must not run.</summary>
	public bool ExtraActionDone { get; set; }
	/// <summary>Set while a swap tween carries the gem.</summary>
	public bool InTransition { get; set; }
	/// <summary>Set by the refill on every gem that has to drop into a new cell.</summary>
	public bool Moved { get; set; }
	/// <summary>On a placeholder: the refill may drop or spawn a gem into this cell.</summary>
	public bool ReplaceWithNewGem = true;
	/// <summary>A heal-power gem; it heals the team when it bursts.</summary>
	public bool IsHealing { get; set; }
	public Holoville.HOTween.Tweener GemTweener { get; set; }

	public bool IsEnabled
	{
		get { return m_enabled; }
	}

	public bool IsEmpty
	{
		get { return _tileType == TileType.kEmpty; }
	}

	public void SetGemEnabled(bool enabled)
	{
		m_enabled = enabled;
		Collider c = GetComponent<Collider>();
		if (c != null)
		{
			c.enabled = enabled;
		}
	}

	public void SetIndices(int x, int y)
	{
		_x = x;
		_y = y;
	}

	public bool IsAnimating()
	{
		return GemTweener != null && !GemTweener.isComplete;
	}

	public bool IsSameColor(Tile other)
	{
		return other != null && other._tileType == _tileType;
	}

	/// <summary>Next to it in a row or a column (not diagonally, not the same cell).</summary>
	public bool IsAdjacent(Tile other)
	{
		if (other == null)
		{
			return false;
		}
		return Mathf.Abs(other._x - _x) + Mathf.Abs(other._y - _y) == 1;
	}

	public bool IsAdjacent(GameObject other)
	{
		return other != null && IsAdjacent(other.GetComponent<Tile>());
	}

	/// <summary>
	/// True when the list holds this gem, or a gem of the same colour beside it: two runs that share
	/// or touch a cell of one colour form one match (an L, T or cross).
	/// </summary>
	public bool IsTilesAdjacent(List<GameObject> tiles)
	{
		foreach (GameObject go in tiles)
		{
			if (go == gameObject)
			{
				return true;
			}
			Tile t = go != null ? go.GetComponent<Tile>() : null;
			if (IsSameColor(t) && IsAdjacent(t))
			{
				return true;
			}
		}
		return false;
	}
}
