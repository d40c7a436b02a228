/*
 * Wraps a Dictionary<string, T> as IXmlSerializable: WriteXml and ReadXml each build an
 * XmlSerializer for T and use it for the value inside each item element.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// Lets XmlSerializer write a dictionary with string keys, as &lt;item key="..."&gt;value&lt;/item&gt;
/// elements.
/// </summary>
public class DictionarySerializer<T> : IXmlSerializable
{
    public Dictionary<string, T> dictionary;

    public DictionarySerializer()
    {
        dictionary = new Dictionary<string, T>();
    }

    public DictionarySerializer(Dictionary<string, T> dictionary)
    {
        this.dictionary = dictionary;
    }

    public XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(XmlReader reader)
    {
        var valueSerializer = new XmlSerializer(typeof(T));
        // An empty wrapper has no end tag, so reading stops right after its start, leaving the
        // dictionary as it was.
        var isEmpty = reader.IsEmptyElement;
        reader.ReadStartElement();
        if (isEmpty)
        {
            return;
        }
        reader.MoveToContent();
        while (reader.NodeType == XmlNodeType.Element)
        {
            // A repeated key overwrites the earlier value; an item without a key attribute gives a
            // null key, which Dictionary rejects.
            var key = reader.GetAttribute("key");
            reader.ReadStartElement("item");
            dictionary[key] = (T)valueSerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.MoveToContent();
        }
        reader.ReadEndElement();
    }

    /// <summary>
    /// Only the items are written; the wrapper element comes from the calling serializer.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
        var valueSerializer = new XmlSerializer(typeof(T));
        foreach (var pair in dictionary)
        {
            writer.WriteStartElement("item");
            writer.WriteAttributeString("key", pair.Key);
            valueSerializer.Serialize(writer, pair.Value);
            writer.WriteEndElement();
        }
    }
}
