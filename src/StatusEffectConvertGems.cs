/*
 * Board effect that turns gems of one color into another. Init reads the source color, the result
 * color and a limit, registers with the caster and converts at once. Each chosen gem is destroyed
 * with particle effects, and a coroutine puts a gem of the result color in the same cell after a
 * delay. A pending counter tracks those coroutines; when it reaches zero, FinishConversion returns
 * the puzzle to waiting for a move and resets the board if no matches remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatusEffectConvertGems : StatusEffectBase
{	
	public Tile.TileType _targetType;
	public Tile.TileType _resultType;
    public int _limit;
    private int _pendingGems;

    public StatusEffectConvertGems()
	{
	
	}

    /// <summary>
    /// Only a board target applies the effect; other target types do nothing.
    /// </summary>
    public static void ApplyStatusToTypeID(MSkillSubGroup skillSubGroup, SkillBase skillBase, SkillData skillData)
    {
        SkillManager.TargetType typeID = (SkillManager.TargetType)skillSubGroup.TargetTypeId;

        switch (typeID)
        {
            case SkillManager.TargetType.enumTargetTypeBoard:
            {
                skillBase.ApplyStatusEffectToBoard(skillData, skillSubGroup);
                }
                break;
        }
    }
	
    public override void Init()
    {
        base.Init();
        
        _targetType = 	GameUtility.ConvertTargetEffectTypeToTileType((SkillManager.TargetEffectType)skillSubGroup.AffectTargetId);
        _resultType = 	GameUtility.ConvertTargetEffectTypeToTileType((SkillManager.TargetEffectType)skillSubGroup.Others);
		// TurnsLeft serves as a gem count here: 3 converts up to three gems, and 0 means no limit.
		_limit = (TurnsLeft == 0) ? int.MaxValue : TurnsLeft;
        
        SkillCaster.AddToTargetList(this);
		
		ConvertGems ();
	}

    protected override void InitValidationLists()
    {
        // Pink is not in the list, but the all-elements entry lets any target pass anyway.
        StatusEffectBase.listValidTargetEffectTypes = new List<SkillManager.TargetEffectType>();
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeAllElements);
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeBlue);
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeGreen);
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypePurple);
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeRed);
        StatusEffectBase.listValidTargetEffectTypes.Add(SkillManager.TargetEffectType.enumTargetEffectTypeYellow);
    }

    void ConvertGems()
	{
		// Only a component on the puzzle object can convert gems; anywhere else it removes itself.
		if (puzzleAssignee == null)
		{
			Destroy(this);
			return;
		}
		
		List<GameObject> listGemObjects = new List<GameObject>();

		for (int i = 0; i <= puzzleAssignee.BoardGems.GetUpperBound(0); ++i)
		{
		for (int j = 0; j <= puzzleAssignee.BoardGems.GetUpperBound(1); ++j)
		{
			GameObject gem = puzzleAssignee.BoardGems[i,j];
			if (gem.GetComponent<Tile>()._tileType == _targetType)
			{
				listGemObjects.Add (gem);
			}
		}
		}

		// Each pass picks a random remaining gem (the upper bound of Random.Range is exclusive)
		// and removes it from the list, so no gem is converted twice. The loop stops at the limit
		// or when no target gems remain.
		for (int i = _limit; listGemObjects.Count > 0 && i > 0; i--)
		{
			int randomIndex = Random.Range(0, listGemObjects.Count);
			GameObject gem = listGemObjects[randomIndex];
			
			Tile oldTileScript = gem.GetComponent<Tile>();

			// Effect prefabs are indexed by tile type cast to int; a null entry skips that effect.
			GameObject outEffectPrefab 	= BattlePrefabsManager.Instance._particleGemOutEffect[(int) oldTileScript.Type];
			GameObject inEffectPrefab 	= BattlePrefabsManager.Instance._particleGemInEffect[(int) _resultType];

			if (outEffectPrefab != null)
			{
				Instantiate(outEffectPrefab, gem.transform.position, gem.transform.rotation);
			}

			if (inEffectPrefab != null)
			{
				Instantiate(inEffectPrefab, gem.transform.position, gem.transform.rotation);
			}

			_pendingGems++;
			StartCoroutine(ShowNewGems(gem.transform.position, oldTileScript._x, oldTileScript._y, oldTileScript.Power, 0.8f));

			listGemObjects.Remove(gem);
			Destroy (gem);
        }

		// If nothing was converted, no coroutine will finish the work, so it finishes here.
		if (_pendingGems == 0)
		{
			FinishConversion();
		}
	}

	private void FinishConversion()
	{
		puzzleAssignee.SetStateWithDelay(PuzzleMain.PuzzleState.PuzzleWaitForMove, 0.5f);

		PuzzleHint hint = puzzleAssignee.GetComponent<PuzzleHint>();
		if (hint != null)
		{
			hint.FindPotentialMatchGroups();
			if (hint.DoMatchesExist() == false)
			{
				puzzleAssignee.ResetBoard(true);
			}
		}
	}

    public IEnumerator ShowNewGems(Vector3 position, int x, int y, Tile.TilePower power, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // The new gem keeps the old cell, position and power and is written back into BoardGems.
        GameObject newGem = puzzleAssignee.InstantiateNewGem(position, x, y, _resultType, power);
        puzzleAssignee.BoardGems[x, y] = newGem;

        if (--_pendingGems == 0)
        {
            FinishConversion();
        }

        Destroy(this);
    }

    public override void AddIconOnTray(string iconName = "")
    {
    }
}
