/*
 * A price in up to three currencies, read from XML attributes. A currency is charged only when its
 * amount is above zero. With DefaultValue(0), XmlSerializer leaves out zero amounts when writing.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

[Serializable]
public struct Price
{
    [XmlAttribute("cash"), DefaultValue(0)]
    public int Cash;
    [XmlAttribute("premium"), DefaultValue(0)]
    public int PremiumCurrency;
    [XmlAttribute("versus"), DefaultValue(0)]
    public int VersusCurrency;

    public bool HasCashPrice()
    {
        return Cash > 0;
    }

    public bool HasPremiumPrice()
    {
        return PremiumCurrency > 0;
    }

    public bool HasVersusPrice()
    {
        return VersusCurrency > 0;
    }

    public bool HasOnlyCurrency(CurrencyType currency)
    {
        // Each currency's presence must match whether it is the requested one. For example,
        // Cash=100 alone gives true for Cash. Cash=100 with Premium=5 gives false. An empty price
        // gives false for every currency.
        return HasCashPrice() == (currency == CurrencyType.Cash)
            && HasPremiumPrice() == (currency == CurrencyType.Premium)
            && HasVersusPrice() == (currency == CurrencyType.Versus);
    }

    public override string ToString()
    {
        return string.Format("[Price: C={0}, P={1}, V={2}]", Cash, PremiumCurrency, VersusCurrency);
    }
}
