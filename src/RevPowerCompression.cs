using System;
using System.Xml.Serialization;

// Damps the power that drives revving above a threshold, keeping strong cars' revving sane.
[Serializable]
public class RevPowerCompression
{
    [XmlAttribute("threshold")]
    public int threshold = 400;
    [XmlAttribute("percent")]
    public int percent = 50;

    public int GetCompressedValue(int value)
    {
        return value <= threshold ? value : threshold + (value - threshold) * percent / 100;
    }
}
