/*
 * Describes one flower placed on a level grid, read from and written to XML as a Flower element
 * with Col, Row, ColorType, FlowerKind and BonusType attributes. Each enum member has an XmlEnum
 * name equal to its identifier, so level files use the same spellings as the code.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class Flower
{
	public enum ColorType
	{
		[XmlEnum(Name="none")]
		none,
		[XmlEnum(Name="all")]
		all,
		[XmlEnum(Name="red")]
		red,
		[XmlEnum(Name="pink")]
		pink,
		[XmlEnum(Name="white")]
		white,
		[XmlEnum(Name="yellow")]
		yellow
	}
	
	public enum FlowerKind
	{
		[XmlEnum(Name="general")]
		general,
		[XmlEnum(Name="bunch")]
		bunch,
		[XmlEnum(Name="stem")]
		stem,
		[XmlEnum(Name="bomb")]
		bomb,
		[XmlEnum(Name="pollen_sac")]
		pollen_sac,
		[XmlEnum(Name="coin")]
		coin,
		[XmlEnum(Name="score")]
		score,	
		[XmlEnum(Name="fairy")]
		fairy,
		[XmlEnum(Name="lucky")]
		lucky,
		[XmlEnum(Name="vine")]
		vine,
		[XmlEnum(Name="flower_bud")]
		flower_bud,
		[XmlEnum(Name="flower_seed")]
		flower_seed
	}
	
	/// <summary>
	/// Values are grouped by bonus family: score bonuses are 10 to 12, coin bonuses 20 to 23 and
	/// the diamond bonus 200. The XML stores the names, not these numbers.
	/// </summary>
	public enum BonusType
	{
		[XmlEnum(Name="none")]
		none = 0,
		[XmlEnum(Name="score_bonus_1")]
		score_bonus_1 = 10,
		[XmlEnum(Name="score_bonus_2")]
		score_bonus_2 = 11,
		[XmlEnum(Name="score_bonus_3")]
		score_bonus_3 = 12,
		[XmlEnum(Name="coin_bonus_10")]
		coin_bonus_10 = 20,
		[XmlEnum(Name="coin_bonus_20")]
		coin_bonus_20 = 21,
		[XmlEnum(Name="coin_bonus_50")]
		coin_bonus_50 = 22,
		[XmlEnum(Name="coin_bonus_100")]
		coin_bonus_100 = 23,
		[XmlEnum(Name="diamond_bonus_1")]
		diamond_bonus_1 = 200
	}
	
	[XmlAttribute("Col")]
	public int col;
	[XmlAttribute("Row")]
	public int row;
	[XmlAttribute("ColorType")]
	public ColorType colorType;
	[XmlAttribute("FlowerKind")]
	public FlowerKind flowerKind;
	[XmlAttribute("BonusType")]
	public BonusType bonusType;
}
