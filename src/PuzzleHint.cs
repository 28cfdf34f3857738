// Finds the moves that would make a match on the board and, after a while without a move, shows the
// best one.
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// FindPotentialMatchGroups tries every swap of two neighbouring gems and keeps those that line up
/// three or more of a colour, each with the AP it would bring (gems lined up x the attack of the
/// cards of that colour), best first. The hint timer then runs; after PuzzleConstants.hintDelay
/// seconds with the board waiting for a move, the two gems of the best swap pulse until
/// DisplayMatchHint(false).
/// </summary>
public class PuzzleHint : MonoBehaviour
{
	public class AttackTypeAndPower
	{
		public Tile.TileType type;
		public int attackPower;
		public GameObject gemA;
		public GameObject gemB;
	}

	private PuzzleMain m_puzzle;
	private List<AttackTypeAndPower> m_moves = new List<AttackTypeAndPower>();
	private bool m_timerEnabled;
	private float m_idleTime;
	private List<Tweener> m_pulses = new List<Tweener>();
	private List<GameObject> m_pulsing = new List<GameObject>();
	private List<Vector3> m_pulseScales = new List<Vector3>();

	public bool TimerEnabled
	{
		get { return m_timerEnabled; }
		set
		{
			m_timerEnabled = value;
			m_idleTime = 0f;
		}
	}

	void Awake()
	{
		m_puzzle = GetComponent<PuzzleMain>();
	}

	void Update()
	{
		if (!m_timerEnabled || m_puzzle == null || !m_puzzle.CanPerformAction())
		{
			return;
		}
		m_idleTime += Time.deltaTime;
		if (m_idleTime >= PuzzleConstants.Instance.hintDelay)
		{
			FindPotentialMatchGroups();
			TimerEnabled = false;
			DisplayMatchHint(true);
		}
	}

	public bool DoMatchesExist()
	{
		return m_moves.Count > 0;
	}

	public void FindPotentialMatchGroups()
	{
		m_moves.Clear();
		GameObject[,] board = m_puzzle != null ? m_puzzle.BoardGems : null;
		if (board == null)
		{
			return;
		}
		int width = board.GetLength(0);
		int height = board.GetLength(1);
		Tile.TileType[,] types = new Tile.TileType[width, height];
		for (int x = 0; x < width; ++x)
		{
			for (int y = 0; y < height; ++y)
			{
				Tile t = board[x, y] != null ? board[x, y].GetComponent<Tile>() : null;
				types[x, y] = t != null ? t.Type : Tile.TileType.kEmpty;
			}
		}
		for (int x = 0; x < width; ++x)
		{
			for (int y = 0; y < height; ++y)
			{
				if (x + 1 < width)
				{
					TrySwap(board, types, x, y, x + 1, y);
				}
				if (y + 1 < height)
				{
					TrySwap(board, types, x, y, x, y + 1);
				}
			}
		}
		m_moves.Sort(new SortByAP());
		TimerEnabled = m_moves.Count > 0;
	}

	private static bool Swappable(Tile.TileType type)
	{
		return type != Tile.TileType.kEmpty && type != Tile.TileType.kBlocker;
	}

	private void TrySwap(GameObject[,] board, Tile.TileType[,] types, int ax, int ay, int bx, int by)
	{
		Tile.TileType a = types[ax, ay];
		Tile.TileType b = types[bx, by];
		if (!Swappable(a) || !Swappable(b) || a == b)
		{
			return;
		}
		types[ax, ay] = b;
		types[bx, by] = a;
		int linedA = LineLength(types, ax, ay);
		int linedB = LineLength(types, bx, by);
		types[ax, ay] = a;
		types[bx, by] = b;
		if (linedA == 0 && linedB == 0)
		{
			return;
		}
		AttackTypeAndPower move = new AttackTypeAndPower();
		move.gemA = board[ax, ay];
		move.gemB = board[bx, by];
		move.type = linedB >= linedA ? a : b;
		move.attackPower = linedA * ColourAttack(b) + linedB * ColourAttack(a);
		m_moves.Add(move);
	}

	/// <summary>The gems in the longest run of three or more through (x, y); 0 when there is none.</summary>
	private static int LineLength(Tile.TileType[,] types, int x, int y)
	{
		Tile.TileType type = types[x, y];
		int best = 0;
		int[,] axes = new int[,] { { 1, 0 }, { 0, 1 } };
		for (int a = 0; a < 2; ++a)
		{
			int run = 1;
			for (int s = -1; s <= 1; s += 2)
			{
				int cx = x + axes[a, 0] * s;
				int cy = y + axes[a, 1] * s;
				while (cx >= 0 && cy >= 0 && cx < types.GetLength(0) && cy < types.GetLength(1) && types[cx, cy] == type)
				{
					run++;
					cx += axes[a, 0] * s;
					cy += axes[a, 1] * s;
				}
			}
			if (run >= 3 && run > best)
			{
				best = run;
			}
		}
		return best;
	}

	/// <summary>The attack the squad's cards of a colour bring per gem (at least 1, so every match counts).</summary>
	private int ColourAttack(Tile.TileType type)
	{
		int attack = 1;
		BattleManager battle = m_puzzle.battleManager;
		if (battle != null)
		{
			foreach (PlayerCard card in battle.PlayerCardsList)
			{
				if (card.Type == type)
				{
					attack += card.GetActualAP();
				}
			}
		}
		return attack;
	}

	public void DisplayMatchHint(bool display)
	{
		for (int i = 0; i < m_pulses.Count; ++i)
		{
			m_pulses[i].Kill();
			if (m_pulsing[i] != null)
			{
				m_pulsing[i].transform.localScale = m_pulseScales[i];
			}
		}
		m_pulses.Clear();
		m_pulsing.Clear();
		m_pulseScales.Clear();
		if (!display || m_moves.Count == 0)
		{
			return;
		}
		GameObject[] gems = new GameObject[] { m_moves[0].gemA, m_moves[0].gemB };
		foreach (GameObject gem in gems)
		{
			if (gem == null)
			{
				continue;
			}
			m_pulsing.Add(gem);
			m_pulseScales.Add(gem.transform.localScale);
			m_pulses.Add(HOTween.To(gem.transform, 0.4f, new TweenParms().Prop("localScale", gem.transform.localScale * 1.2f).Loops(-1)));
		}
	}
}
