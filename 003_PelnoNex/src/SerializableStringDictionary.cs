/*
 * Lets a StringDictionary be written to and read from XML by XmlSerializer. Each entry becomes one
 * Pair element with Name and Value attributes, and ReadXml rebuilds the entries from those
 * elements.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Collections.Specialized;


namespace PelnoNex
{
	public class SerializableStringDictionary : StringDictionary, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// Reads the Pair elements up to the end of the element that holds them; an empty one
			// holds none.
			int depth = reader.Depth;
			if (reader.IsEmptyElement) { reader.Read(); return; }
			while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
			{
				if (reader.NodeType != XmlNodeType.Element) continue;
				String k = reader["Name"];
				// A Pair without a Name attribute fails with FormatException. A missing Value
				// stores null, and a repeated Name overwrites the earlier entry.
				if (k == null) throw new FormatException();

				String v = reader["Value"];

				this[k] = v;
			}
			// Moves past the closing tag so the caller's reader continues after this element.
			reader.Read();
		}

		public void WriteXml(XmlWriter writer)
		{
			// StringDictionary lowercases keys, so a key added as "Host" is written as "host".
			foreach (String k in this.Keys)
			{
				writer.WriteStartElement("Pair");

				writer.WriteAttributeString("Name", k);
				writer.WriteAttributeString("Value", this[k]);

				writer.WriteEndElement();
			}
		}
	}
}
