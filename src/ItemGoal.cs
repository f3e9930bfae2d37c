/*
 * Level goal for an item type stored as an int. Only ItemType and GoalValue are serialized, and
 * the non-default constructors leave goalValue at 0.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class ItemGoal
{
	[XmlIgnore]
	public string itemName;
	[XmlAttribute("ItemType")]
	public int itemType;
	[XmlAttribute("GoalValue")]
	public int goalValue;
	[XmlIgnore]
	public int curValue;
	
	public ItemGoal()
	{
		this.itemType = 0;
		this.goalValue = (this.curValue = 0);
	}
	
	public ItemGoal(GameItem.ItemType itemType, int curValue)
	{
		this.itemType = (int)itemType;
		this.curValue = curValue;
	}
	
	public ItemGoal(string name, GameItem.ItemType itemType, int curValue)
	{
		this.itemType = (int)itemType;
		this.curValue = curValue;
		this.itemName = name;
	}
}
