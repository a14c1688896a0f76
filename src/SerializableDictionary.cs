/*
 * Adds XML serialization to a Dictionary. Each entry is written as an item element holding key and
 * value elements, whose contents XmlSerializer produces for TKey and TValue. ReadXml reads the
 * same layout back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	public XmlSchema GetSchema()
	{
		return null;
	}
	public void ReadXml(XmlReader reader)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer xmlSerializer2 = new XmlSerializer(typeof(TValue));
		bool isEmptyElement = reader.IsEmptyElement;
		// Moves past the wrapper start tag; a self-closing wrapper means there are no entries and
		// nothing more to consume.
		reader.Read();
		if (isEmptyElement)
		{
			return;
		}
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");
			reader.ReadStartElement("key");
			TKey key = (TKey)xmlSerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadStartElement("value");
			TValue value = (TValue)xmlSerializer2.Deserialize(reader);
			reader.ReadEndElement();
			// Dictionary.Add throws if a key appears twice in the XML.
			Add(key, value);
			reader.ReadEndElement();
			reader.MoveToContent();
		}
		// Consumes the wrapper's closing tag; WriteXml writes only the items inside it.
		reader.ReadEndElement();
	}
	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer xmlSerializer2 = new XmlSerializer(typeof(TValue));
		foreach (TKey key in Keys)
		{
			writer.WriteStartElement("item");
			writer.WriteStartElement("key");
			xmlSerializer.Serialize(writer, key);
			writer.WriteEndElement();
			writer.WriteStartElement("value");
			TValue val = this[key];
			xmlSerializer2.Serialize(writer, val);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
