/*
 * Defines the game item and boost item types and maps each boost type to its display text.
 */
using System;

[Serializable]
public class GameItem
{
	/// <summary>
	/// ItemType and BoostItemType are separate enums, and their shared names have different values:
	/// ItemType.more_move is 7 but BoostItemType.more_move is 0, so converting between them by
	/// number pairs different members.
	/// </summary>
	public enum ItemType
	{
		none,
		remove_one_flower,
		scissor_flower,
		count_plus_item,
		bomb_item,
		remove_ads,
		more_flower_after_end,
		more_move,
		more_time,
		pollen_sac,
		bomb,
		/// <summary>
		/// Its value, 11, equals the number of members before it.
		/// </summary>
		item_max
	}

	public enum BoostItemType
	{
		more_move,
		more_time,
		fairy_chance_inc_1,
		fairy_chance_inc_2,
		max_bonus_appear,
		bonus_appear_chance_twice,
		all_coin_flower,
		coin_chance_inc_1,
		coin_chance_inc_2,
		score_chance_1,
		score_chance_2,
		total_score_inc,
		more_flower_after_end,
		/// <summary>
		/// Its value is 13, the number of boost types before it.
		/// </summary>
		item_max
	}

	public GameItem.ItemType item_type;
	public string item_name;
	public int item_count;
	public bool consumable;
	public bool playitem;
	
	/// <summary>
	/// Ignores its argument and returns true for every item type.
	/// </summary>
	public static bool IsConsumableItem(GameItem.ItemType item_type)
	{
		return true;
	}
	
	public static string GetDescriptionForBoostItem(GameItem.BoostItemType type)
	{
		// item_max and any value outside the listed cases leave this empty string as the result.
		string result = string.Empty;
		switch (type)
		{
		case GameItem.BoostItemType.more_move:
			result = "You got one extra move.";
			break;
		case GameItem.BoostItemType.more_time:
			result = "You got one extra time (3s)";
			break;
		case GameItem.BoostItemType.fairy_chance_inc_1:
			result = "Fairy change +5%";
			break;
		case GameItem.BoostItemType.fairy_chance_inc_2:
			result = "Fairy chance +10%";
			break;
		case GameItem.BoostItemType.max_bonus_appear:
			result = "Max bonus appear (100coin, 3 score)";
			break;
		case GameItem.BoostItemType.bonus_appear_chance_twice:
			result = "Double bonus flower chance";
			break;
		case GameItem.BoostItemType.all_coin_flower:
			result = "Appear all coin flowers.";
			break;
		case GameItem.BoostItemType.coin_chance_inc_1:
			result = "Coin chance +5%";
			break;
		case GameItem.BoostItemType.coin_chance_inc_2:
			result = "Coin chance +10%";
			break;
		case GameItem.BoostItemType.score_chance_1:
			result = "Score chance +5%";
			break;
		case GameItem.BoostItemType.score_chance_2:
			result = "Score chance +10%";
			break;
		case GameItem.BoostItemType.total_score_inc:
			result = "Total score bonus +20% ";
			break;
		case GameItem.BoostItemType.more_flower_after_end:
			result = "Final Play.";
			break;
		}
		return result;
	}
}
