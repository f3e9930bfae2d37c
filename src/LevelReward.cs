/*
 * Eight integer reward amounts, four Open and four Pass, for star levels 1 to 3 and for
 * completion, each an XML attribute left at 0 when absent.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class LevelReward
{
	[XmlAttribute("OpenStar1Reward")]
	public int openStar1Reward;
	[XmlAttribute("OpenStar2Reward")]
	public int openStar2Reward;
	[XmlAttribute("OpenStar3Reward")]
	public int openStar3Reward;
	[XmlAttribute("OpenCompleteReward")]
	public int openCompleteReward;
	[XmlAttribute("PassStar1Reward")]
	public int passStar1Reward;
	[XmlAttribute("PassStar2Reward")]
	public int passStar2Reward;
	[XmlAttribute("PassStar3Reward")]
	public int passStar3Reward;
	[XmlAttribute("PassCompleteReward")]
	public int passCompleteReward;
}
