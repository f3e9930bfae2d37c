using UnityEngine;

/// <summary>
/// The match and score engine the play scenes run every move through. Only its members are here
/// so far; the rules are not written yet.
/// </summary>
public class RuleManager : Singleton<RuleManager>
{
	public void Initialize()
	{
	}

	public void LoadLevel(int level, bool isBonus)
	{
	}

	public void ApplyGameRule(bool isFirst)
	{
	}

	public void ApplyGameRule_UseItem(GameCell cell, GameItem.ItemType itemType, Flower.ColorType colorType)
	{
	}

	public GameItem.BoostItemType GenerateRandomBoostItem()
	{
		return GameItem.BoostItemType.more_move;
	}
}
