/*
 * A Dictionary that XmlSerializer can write and read: each entry becomes an item element holding
 * key and value elements, serialized with separate XmlSerializers for TKey and TValue.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace RALBEREN.EvmeFen.Utils
{
	[Serializable]
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue>    : Dictionary<TKey, TValue>, IXmlSerializable
	{
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml( XmlReader reader )
		{
			XmlSerializer keySerializer = new XmlSerializer( typeof( TKey ) );
			XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue ) );

			// An empty wrapper element has no end tag, so after stepping past it there is nothing
			// more to consume.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();

			if (wasEmpty)
				return;

			while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
			{
				reader.ReadStartElement( "item" );

				reader.ReadStartElement( "key" );
				TKey key = (TKey)keySerializer.Deserialize( reader );
				reader.ReadEndElement();

				reader.ReadStartElement( "value" );
				TValue value = (TValue)valueSerializer.Deserialize( reader );
				reader.ReadEndElement();

				// Add throws if the XML holds the same key twice.
				this.Add( key, value );

				reader.ReadEndElement();
				// Skips whitespace so the loop test sees either the next item or the wrapper's end
				// element.
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		public void WriteXml( XmlWriter writer )
		{
			XmlSerializer keySerializer = new XmlSerializer( typeof( TKey ) );
			XmlSerializer valueSerializer = new XmlSerializer( typeof( TValue ) );

			// Only items are written here; the surrounding wrapper element is written by the
			// caller.
			foreach (TKey key in this.Keys)
			{
				writer.WriteStartElement( "item" );

				writer.WriteStartElement( "key" );
				keySerializer.Serialize( writer, key );
				writer.WriteEndElement();

				TValue value = this[key];
				writer.WriteStartElement( "value" );
				valueSerializer.Serialize( writer, value );
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
		}

		#endregion
	}
}
