/*
 * Holds per-level chance values for board generation rules and loads a list of them from XML,
 * either through XmlUtil from an asset path or by deserializing a text string directly.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;


[System.Serializable]
public class RuleLevelData{
	/// <summary>
	/// These fields carry no XML attributes, so each one is read from a child element of the same
	/// name.
	/// </summary>
	public int level;
	public int rule_bonus_chance;
	public int rule_limit_chance;
	public int rule_fairy_chance;
	public int rule_lucky_chance;
	public int rule_coin_chance;
	public int rule_score_chance;
	public int rule_coin100_chance;
	public int rule_coin50_chance;
	public int rule_coin20_chance;
	public int rule_coin10_chance;
	public int rule_score3_chance;
	public int rule_score2_chance;
	public int rule_score1_chance;
	public int rule_color_red_chance;
	public int rule_color_pink_chance;
	public int rule_color_white_chance;
	public int rule_color_yellow_chance;
	public int rule_f_bud_chance;
	public int rule_f_seed_chance;
}

[XmlRoot("RuleLevelDataContainer")]
public class RuleLevelDataContainer {
	/// <summary>
	/// The list serializes as a RuleLevelDataList element that wraps one RuleLevelData element per
	/// entry.
	/// </summary>
	[XmlArray("RuleLevelDataList")]
   	[XmlArrayItem("RuleLevelData")]
	public List<RuleLevelData> RuleLevelDataList = new List<RuleLevelData>();

	public static RuleLevelDataContainer Load(string path)
	{
		return XmlUtil<RuleLevelDataContainer>.LoadDataFromXmlAsset<RuleLevelDataContainer>(path);
	}
	
	public static RuleLevelDataContainer LoadFromText(string text) 
	{
        XmlSerializer serializer = new XmlSerializer(typeof(RuleLevelDataContainer));
        // Malformed XML makes Deserialize throw InvalidOperationException instead of returning
        // null.
        return serializer.Deserialize(new System.IO.StringReader(text)) as RuleLevelDataContainer;
	}
}
