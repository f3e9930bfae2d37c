/*
 * Holds one board obstacle's cell and kind for XML level data; col, row and type are read as
 * attributes, and status is left out of serialization.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class Obstacle {

	public enum ObStacleType{
		[XmlEnum(Name="grass")]
		grass					= 0,
		[XmlEnum(Name="thistle")]
		thistle				= 1,
		[XmlEnum(Name="rock")]
		rock					= 2,
		[XmlEnum(Name="board")]
		board					= 3,
	}
	
	[XmlAttribute(AttributeName="Col")]
	public int col;
	[XmlAttribute(AttributeName="Row")]
	public int row;
	
	[XmlAttribute(AttributeName="ObStacleType")]
	public ObStacleType obstacleType;
	
	/// <summary>
	/// Runtime only, so obstacles loaded from XML start with status 0.
	/// </summary>
	[XmlIgnore]	
	public int status;
	

	public Obstacle(){
		
	}
	
	public Obstacle(ObStacleType obstacleType, int col, int row){
		this.col = col;
		this.row = row;
		this.obstacleType = obstacleType;
	}
}
