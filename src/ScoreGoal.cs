/*
 * Holds a level's score goal and three star thresholds, read as XML attributes, plus a runtime
 * current score that is kept out of serialization.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

[System.Serializable]
public class ScoreGoal{
	[XmlAttribute(AttributeName="Goal")]
	public int goalValue;
	[XmlAttribute(AttributeName="Star1")]
	public int star1Value;
	[XmlAttribute(AttributeName="Star2")]
	public int star2Value;
	[XmlAttribute(AttributeName="Star3")]
	public int star3Value;
	
	[XmlIgnore]
	public int curValue;
	
	public ScoreGoal(){
		curValue = 0;
		goalValue = 0;
		star1Value = 0;
		star2Value = 0;
		star3Value = 0;
	}
	
	/// <summary>
	/// This constructor leaves curValue at its default of 0.
	/// </summary>
	public ScoreGoal(int goal, int star1, int star2, int star3){
		goalValue = goal;
		star1Value = star1;
		star2Value = star2;
		star3Value = star3;
	}
}
