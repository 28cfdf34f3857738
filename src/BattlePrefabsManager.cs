// The effect prefabs and popups of the puzzle battle, set on the scene's BattlePrefabsManager object.
using UnityEngine;

/// <summary>
/// The per-gem lists are indexed by (int)Tile.TileType. Instance is the scene's manager, or a new
/// empty one.
/// </summary>
public class BattlePrefabsManager : MonoBehaviour
{
	public GameObject[] _particleMatchEffect;
	public GameObject[] _particleFlyTrail;
	public GameObject[] _particleGemOutEffect;
	public GameObject[] _particleGemInEffect;
	public GameObject[] _particlePlayerGenericSkill;
	public GameObject _bombParticleEffect;
	public GameObject doubleHyperTrail;
	public GameObject _particleHealBar;
	/// <summary>The pick-up an enemy drops (it carries a BattleLoot); a bare object when unset.</summary>
	public GameObject _lootPrefab;
	public GameObject _skillConfirmPopup;
	public GameObject _heroSkillConfirmPopup;

	private static BattlePrefabsManager s_instance;

	public static BattlePrefabsManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(BattlePrefabsManager)) as BattlePrefabsManager;
				if (s_instance == null)
				{
					s_instance = new GameObject("BattlePrefabsManager").AddComponent<BattlePrefabsManager>();
				}
			}
			return s_instance;
		}
	}
}
