/*
 * Holds a combo target stored in XML as the MaxCombo attribute, plus a running count that is never
 * serialized.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ComboGoal
{
    [XmlAttribute("MaxCombo")]
    public int maxComboValue;

    [XmlIgnore]
    public int curValue;

    public ComboGoal()
    {
        this.curValue = this.maxComboValue = 0;
    }

    public ComboGoal(int combo)
    {
        this.maxComboValue = combo;
    }
}
