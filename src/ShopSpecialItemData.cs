using System;
using System.ComponentModel;
using System.Xml.Serialization;

// A results-banner offer for some tiers: a default variant, and variants shown when the player
// is short of cash or premium currency.
[Serializable]
public class ShopSpecialItemData
{
    public int[] allowedTiers = new int[0];
    public Variant[] variants = new Variant[0];

    public bool ContainsId(string id)
    {
        return Array.Exists(variants, v => v.id == id);
    }

    [Serializable]
    [XmlType("specialVariant")]
    public class Variant
    {
        public string id;
        [DefaultValue(false)]
        public bool isDefault;
        public Reward reward;
        [DefaultValue("")]
        public string extra = string.Empty;
        [DefaultValue("")]
        public string descriptionExtra = string.Empty;
        // The variant applies while the player holds at most this much; -1 ignores the currency.
        [DefaultValue(-1)]
        public int maxCash = -1;
        [DefaultValue(-1)]
        public int maxPremium = -1;

        public bool IsConditionSatisfied(int playerCash, int playerPremium)
        {
            return (maxCash < 0 || playerCash <= maxCash) && (maxPremium < 0 || playerPremium <= maxPremium);
        }
    }
}
