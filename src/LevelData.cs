/*
 * Gives an XML-serializable description of one level: grid size, time and move limits, goals,
 * initial flowers and obstacles, rewards and removal flags. ResetCurValue clears the runtime
 * progress of the score, flower, line and combo goals.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


[XmlRoot(ElementName="LevelData")]
[Serializable]
public class LevelData
{
	public enum LevelPaneType
	{
		[XmlEnum(Name="pane_7x7_1")]
		pane_7x7_1,
		[XmlEnum(Name="pane_8x8_1")]
		pane_8x8_1
	}

	[XmlElement("Level")]
	public int level;
	[XmlElement("LevelPaneType")]
	public LevelData.LevelPaneType levelPaneType;
	[XmlElement("Columns")]
	public int cols = 7;
	[XmlElement("Rows")]
	public int rows = 7;
	[XmlElement("TimeLimit")]
	public int timeLimit;
	[XmlElement("MoveLimit")]
	public int moveLimit;
	[XmlElement("AppearFlowerCount")]
	public int appearFlowerCount = 3;
	[XmlElement("ScoreGoal")]
	public ScoreGoal scoreGoal = new ScoreGoal();
	[XmlArray("FlowerGoals")]
	[XmlArrayItem("FlowerGoal")]
	public List<FlowerGoal> flowerGoals = new List<FlowerGoal>();
	[XmlElement("LineGoal")]
	public LineGoal lineGoal = new LineGoal();
	[XmlElement("ComboGoal")]
	public ComboGoal comboGoal = new ComboGoal();
	[XmlArray("Flowers")]
	[XmlArrayItem("Flower")]
	public List<Flower> flowers = new List<Flower>();
	/// <summary>
	/// No name is given, so the element is named after the field, levelReward.
	/// </summary>
	[XmlElement]
	public LevelReward levelReward = new LevelReward();
	[XmlArray("ObStacles")]
	[XmlArrayItem("ObStacle")]
	public List<Obstacle> obstacles = new List<Obstacle>();
	[XmlElement("RemoveVine")]
	public bool IsRemoveAllVine;
	[XmlElement("RemoveGrass")]
	public bool IsRemoveAllGrass;
	[XmlElement("Removethistle")]
	public bool IsRemoveAllthistle;
	
	public void ResetCurValue()
	{
		this.scoreGoal.curValue = 0;
		foreach (FlowerGoal flowerGoal in this.flowerGoals)
		{
			flowerGoal.curValue = 0;
		}
		this.lineGoal.curValue  = 0;
		this.comboGoal.curValue = 0;
	}
	
	/// <summary>
	/// Default is null, not an empty level.
	/// </summary>
	public static readonly LevelData Default = null;
}
