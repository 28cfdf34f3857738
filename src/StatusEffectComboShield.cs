/*
 * Enemy shield that cuts each incoming hit to 1 damage until more gems are matched in a turn than
 * the mob skill's cast count.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusEffectComboShield : StatusEffectBase
{
    private int _shieldComboDone;
    private int _shieldComboRequired;
    private SkillEnemyComboShield _skillEnemyCaster;
    
    public StatusEffectComboShield()
	{

	}

    public SkillEnemyComboShield SkillEnemyCaster
    {
        get { return _skillEnemyCaster; }
        set { _skillEnemyCaster = value; }
    }

    private void Start()
    {
    }

    public override void Init()
    {
    }

	/// <summary>
	/// Setup happens here, because Init is empty. Turns -1 makes the shield permanent, and a chance
	/// of 100 makes the proc check pass for any roll up to 100.
	/// </summary>
	public void InitWithMobSkill(MMobSpecialSkill skillInfo)
	{
		TurnsLeft = -1;
        skillChancePercentage = 100;
        _shieldComboRequired = skillInfo.NumberOfCast;
		AddIconOnTray(string.Empty);
	}

	public override void Update()
	{
		base.Update();
	}

	public override int PreProcessIncomingDamageTest(int baseDamage, Tile.TileType sourceType)
	{
        if (IsEffectActive(true) == false)
        {
            return base.PreProcessIncomingDamageTest(baseDamage, sourceType);
        }

        // Last combo for shield
        if (_shieldComboDone > _shieldComboRequired)
        {
            return baseDamage;
        }

        return 1;
	}

    public override int PreProcessIncomingDamage(int baseDamage, Tile.TileType sourceType)
    {
        if (IsEffectActive(true) == false)
        {
            return base.PreProcessIncomingDamage(baseDamage, sourceType);
        }

        // Last combo for shield
        if (_shieldComboDone > _shieldComboRequired)
        {
            return baseDamage;
        }

        return 1;
    } 

    public override void UpdateCounters()
    {
        // There is no countdown: each call resets the match count, so the combo has to be built
        // again every turn.
        _shieldComboDone = 0;
    }

    public override void AddIconOnTray(string iconName)
    {
        statusIcon = Instantiate(Resources.Load("Puzzle/StatusIconColorShield")) as GameObject;

        if (statusIcon == null)
        {
            Debug.Log("icon not found");
            return;
        }

        // Uses the first tray found, including inactive ones. The label shows the required count
        // instead of turns left.
        StatusEffectsIconTray[] trays = GetComponentsInChildren<StatusEffectsIconTray>(true);

        foreach (StatusEffectsIconTray tray in trays)
        {
            tray.AddToTray(statusIcon);
            break;
        }

        turnsLabel = statusIcon.GetComponentInChildren<UILabel>();
        if (turnsLabel)
        {
            turnsLabel.text = _shieldComboRequired.ToString();
        }
        
        // set shield count label to red
        UISprite[] sprites = statusIcon.GetComponentsInChildren<UISprite>(true);
        
        foreach ( UISprite sprite in sprites )
        {
            sprite.color = Color.red;
        }
    }

    public override void DetachStatusEffect()
    {
        // Clears the caster's reference to this shield before the base destroys the component.
        SkillEnemyCaster.ShieldComboStatusEffect = null;

        base.DetachStatusEffect();
    }

    public override void CheckMatchedGems(KeyValuePair<Tile.TileType, int> matchedGem)
    {
        if (IsEffectActive(false) == false)
        {
            return;
        }

        _shieldComboDone++;
    }
}
