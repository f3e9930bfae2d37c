/*
 * Level goal with a line direction and count from XML and a runtime-only progress counter that
 * starts at 0.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class LineGoal
{
	[XmlAttribute("Direction")]
	public int direction;
	[XmlAttribute("Count")]
	public int count;
	[XmlIgnore]
	public int curValue;
	
	public LineGoal()
	{
		this.curValue = ( direction = ( count = 0));
	}
	
	public LineGoal(int dir, int lineCount)
	{
		this.direction = dir;
		this.count = lineCount;
	}
}
