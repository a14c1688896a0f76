using System;
using System.ComponentModel;
using System.Xml.Serialization;
using UnityEngine;

// A decal the cars can wear: its icon in the decal icon sheet and the texture painted on the car.
[Serializable]
[XmlType("decal")]
public class DecalData
{
    [XmlAttribute("id")]
    public string id;
    [XmlAttribute("icon")]
    public string iconName;
    [XmlAttribute("texture"), DefaultValue("")]
    public string texturePath = string.Empty;

    public bool HasTextureDefined()
    {
        return !string.IsNullOrEmpty(texturePath);
    }

    public Texture2D GetTexture()
    {
        return HasTextureDefined() ? Resources.Load<Texture2D>(texturePath) : null;
    }
}
