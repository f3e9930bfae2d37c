/*
 * Level goal of collecting flowers of one color, which defaults to red; goalValue comes from XML,
 * while curValue and the name stay runtime-only.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class FlowerGoal
{
	[XmlAttribute("FlowerType")]
	public Flower.ColorType colorType;
	[XmlAttribute("GoalValue")]
	public int goalValue;
	[XmlIgnore]
	public int curValue;
	[XmlIgnore]
	public string flowerGoalName = string.Empty;

	public FlowerGoal()
	{
		this.colorType = Flower.ColorType.red;
		this.goalValue = (this.curValue = 0);
	}
}
