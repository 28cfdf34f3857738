// The screen before a battle (battle select popup): the players who may lend their leader unit as the
// ally - up to MAX_FRIENDS_AS_ALLIES friends, then up to MAX_STRANGERS_AS_ALLIES strangers from the
// server - as AllyNodes, friends first, each group sorted by the chosen SortType. Choosing a node makes
// its player the quest's ally (QuestStatus.m_currentaID), starts a friend's cooldown, spends the
// level's energy, makes the BattleData and enters battle.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDor;
using JsonFx.Json;

public class PreBattleHandler : MonoBehaviour
{
	/// <summary>
	/// The leader stat the allies are sorted by, highest first. The Attribute orders group the
	/// leaders by element first, then sort by rarity (Attribute) or attack (AttributeAtk).
	/// </summary>
	public enum SortType
	{
		Level,
		Attack,
		HP,
		Recovery,
		Rarity,
		Attribute,
		AttributeAtk
	}

	/// <summary>
	/// Template of one ally; the copies are placed below it, m_gap apart.
	/// </summary>
	[SerializeField] private GameObject m_allyNode;
	[SerializeField] private float m_gap = 150f;

	private List<SocialPlayer> m_friends = new List<SocialPlayer>();
	private List<SocialPlayer> m_strangers = new List<SocialPlayer>();
	private List<GameObject> m_nodes = new List<GameObject>();
	private SortType m_sortType = SortType.Level;

	private void Start()
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		foreach (SocialPlayer friend in player.getFriends())
		{
			if (m_friends.Count < (int)BH6Constants.MAX_FRIENDS_AS_ALLIES)
			{
				m_friends.Add(friend);
			}
		}
		m_allyNode.SetActive(false);
		BuildList();

		if (!EvbeDorUtilities.IsNetworkNotAvailable() && !string.IsNullOrEmpty(EvbeDorUtilities.getPlayerKey()))
		{
			Service.Get<ServerService>().GetStrangers(0, OnStrangersResponse);
		}
	}

	/// <summary>
	/// Takes the strangers of a successful answer ({"strangers": [player...]}) that are not friends.
	/// </summary>
	private void OnStrangersResponse(params object[] param)
	{
		HttpResponse response = param[0] as HttpResponse;
		if (this == null || response == null || !response.IsSuccess())
		{
			return;
		}
		Dictionary<string, object> data = JsonReader.Deserialize<Dictionary<string, object>>(response.GetDecodedResponse());
		object list;
		if (data == null || !data.TryGetValue("strangers", out list) || !(list is IEnumerable))
		{
			return;
		}
		GamePlayer player = GameUtility.GetGamePlayer();
		m_strangers.Clear();
		foreach (object entry in (IEnumerable)list)
		{
			Dictionary<string, object> dict = entry as Dictionary<string, object>;
			if (dict == null || m_strangers.Count >= (int)BH6Constants.MAX_STRANGERS_AS_ALLIES)
			{
				continue;
			}
			SocialPlayer stranger = new SocialPlayer(dict);
			if (!player.IsFriend(stranger.player_key))
			{
				m_strangers.Add(stranger);
			}
		}
		BuildList();
	}

	/// <summary>
	/// Sort button: the next SortType, wrapping after the last.
	/// </summary>
	private void Sort()
	{
		m_sortType = (SortType)(((int)m_sortType + 1) % Enum.GetValues(typeof(SortType)).Length);
		BuildList();
	}

	/// <summary>
	/// Sent by a node's UIButtonMessage with the node's object.
	/// </summary>
	private void OnAllySelected(GameObject node)
	{
		AllyNode ally = NGUITools.FindInParents<AllyNode>(node);
		if (ally != null)
		{
			ChooseAlly(ally.GetPlayer());
		}
	}

	/// <summary>
	/// Starts the level QuestStatus.m_currentlID with the ally. When GameUtility.BattleReqCheck
	/// refuses (too little energy: it offers the energy shop; no room for units; team cost too high)
	/// nothing is spent. Otherwise the level's energy is spent and its BattleData made, which the
	/// battle scene reads. A friend lent as ally rests for six hours (AllyNode greys it out meanwhile).
	/// </summary>
	public void ChooseAlly(SocialPlayer ally)
	{
		GamePlayer player = GameUtility.GetGamePlayer();
		MLevelStats level = Service.Get<QuestService>().GetLevelById((uint)QuestStatus.m_currentlID);
		bool launchShop;
		if (level == null || GameUtility.BattleReqCheck(level.CostStamina, out launchShop))
		{
			return;
		}
		QuestStatus.m_currentaID = ally;
		if (player.IsFriend(ally.player_key))
		{
			ally.lastUsedTime = DateTime.Now.Ticks;
			player.IsDirty = true;
		}
		player.DeductEnergy(level.CostStamina);
		player.GetBattleForQuest(level.ID);
		Service.Get<PopupService>().CloseTopestPopup(false);
		Service.Get<SceneService>().EnterBattleScene();
	}

	private void BuildList()
	{
		m_friends.Sort(CompareAllies);
		m_strangers.Sort(CompareAllies);
		List<SocialPlayer> allies = new List<SocialPlayer>(m_friends);
		allies.AddRange(m_strangers);

		// Nodes are made anew, since an AllyNode keeps its cooldown state from SetData.
		foreach (GameObject node in m_nodes)
		{
			Destroy(node);
		}
		m_nodes.Clear();
		for (int i = 0; i < allies.Count; i++)
		{
			GameObject copy = (GameObject)Instantiate(m_allyNode);
			copy.transform.parent = m_allyNode.transform.parent;
			copy.transform.localScale = m_allyNode.transform.localScale;
			copy.transform.localPosition = m_allyNode.transform.localPosition - new Vector3(0f, m_gap * i, 0f);
			copy.SetActive(true);
			UIButtonMessage message = copy.GetComponent<UIButtonMessage>();
			if (message != null)
			{
				message.target = gameObject;
				message.functionName = "OnAllySelected";
			}
			copy.GetComponent<AllyNode>().SetData(allies[i], m_sortType);
			m_nodes.Add(copy);
		}
	}

	/// <summary>
	/// Players without a leader come last.
	/// </summary>
	private int CompareAllies(SocialPlayer lhs, SocialPlayer rhs)
	{
		Unit l = lhs.leaderCard;
		Unit r = rhs.leaderCard;
		if (l == null || r == null)
		{
			return (l == null ? 1 : 0) - (r == null ? 1 : 0);
		}
		if (m_sortType == SortType.Attribute || m_sortType == SortType.AttributeAtk)
		{
			int byElement = ((int)l.getMetaUnit().UnitElement).CompareTo((int)r.getMetaUnit().UnitElement);
			if (byElement != 0)
			{
				return byElement;
			}
		}
		return Stat(r).CompareTo(Stat(l));
	}

	private int Stat(Unit leader)
	{
		switch (m_sortType)
		{
			case SortType.Attack:
			case SortType.AttributeAtk:
				return leader.GetTotalAttack();
			case SortType.HP:
				return leader.GetTotalHP();
			case SortType.Recovery:
				return leader.GetTotalRecovery();
			case SortType.Rarity:
			case SortType.Attribute:
				return leader.getMetaUnit().RarityTier;
		}
		return leader.GetCurrentLevel();
	}
}
