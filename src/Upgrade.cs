/*
 * Describes one upgrade stage as read from XML: price, XP, description, stat change, rank modifier
 * and an optional delivery wait that can be skipped for a cost.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[Serializable]
[XmlType("upgrade")]
public class Upgrade
{
    public Price price;
    /// <summary>
    /// When writing, XmlSerializer leaves out any field whose value equals its DefaultValue.
    /// </summary>
    [DefaultValue(0)]
    public int xp;
    [DefaultValue("")]
    public string description = string.Empty;
    [DefaultValue(0)]
    public int deliveryDelay;
    [DefaultValue(0)]
    public int deliverySkipCost;
    [DefaultValue(0)]
    public int rankModifier;
    public StatGroup statChange;

    public bool HasDelivery()
    {
        // A zero or negative delay counts as no delivery.
        return deliveryDelay > 0;
    }
}
