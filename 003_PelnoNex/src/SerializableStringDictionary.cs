using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Collections.Specialized;


namespace PelnoNex
{
	/// <summary>
	/// StringDictionary stores keys in lower case, so written names come back lower-cased and
	/// lookups ignore case.
	/// </summary>
	public class SerializableStringDictionary : StringDictionary, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// Stops at the end tag named after this type, so the element that holds the pairs must
			// carry that name.
			while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName == this.GetType().Name))
			{
				String k = reader["Name"];
				// Pairs without a Name attribute are rejected. A missing Value is stored as null.
				// On duplicate names the last pair wins.
				if (k == null) throw new FormatException();

				String v = reader["Value"];

				this[k] = v;
			}
		}

		public void WriteXml(XmlWriter writer)
		{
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
