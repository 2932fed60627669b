// Stand-in host: storage elements and the XML streams they are written to and read from.
using System;
using System.Globalization;
using System.Xml;

namespace Syrofen.Support.Context
{
    /// <summary>
    /// What a write is for; the settings files are written whole, for the user.
    /// </summary>
    public class StorageWriteContext
    {
        public StorageWriteContext(bool aIsUserSettings)
        {
            IsUserSettings = aIsUserSettings;
        }

        public bool IsUserSettings { get; private set; }
    }
}

namespace Syrofen.Support.Storage
{
    public interface IStorageWriteStream
    {
    }

    public interface IStorageXmlWriteStream : IStorageWriteStream
    {
        void WriteStartElement(string aName);
        void WriteAttribute(string aName, object aValue);
        void WriteEndElement();
    }

    public interface IStorageReadStream
    {
    }

    public interface IStorageXmlReadStream : IStorageReadStream
    {
        /// <summary>
        /// The element the stream is on.
        /// </summary>
        XmlElement CurrentElement { get; }

        /// <summary>
        /// Moves to the next element inside the storage element, in document order; false at its
        /// end.
        /// </summary>
        bool NextContentNode();

        int ReadIntAttribute(string aName, int aDefault);
        bool ReadBooleanAttribute(string aName, bool aDefault);
        string ReadStringAttribute(string aName, string aDefault);
    }

    /// <summary>
    /// Something kept in a storage file under its name, with an id and a version.
    /// </summary>
    public abstract class StorageElementBase
    {
        public abstract void Write(IStorageWriteStream astream);
        public abstract void Read(IStorageReadStream astream, int aiVersion);
        public abstract int Version { get; }
        public abstract string Name { get; set; }
        public abstract int Id { get; }
    }

    /// <summary>
    /// Writes elements and attributes (invariant text) to an XML writer.
    /// </summary>
    public class StorageXmlWriteStream : IStorageXmlWriteStream
    {
        private readonly XmlWriter m_writer;

        public StorageXmlWriteStream(XmlWriter aWriter)
        {
            m_writer = aWriter;
        }

        public void WriteStartElement(string aName)
        {
            m_writer.WriteStartElement(aName);
        }

        public void WriteAttribute(string aName, object aValue)
        {
            m_writer.WriteAttributeString(aName, Convert.ToString(aValue, CultureInfo.InvariantCulture));
        }

        public void WriteEndElement()
        {
            m_writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Reads the elements inside one storage element; a missing attribute reads as its default.
    /// </summary>
    public class StorageXmlReadStream : IStorageXmlReadStream
    {
        private readonly XmlElement m_root;
        private XmlElement m_current;

        public StorageXmlReadStream(XmlElement aRoot)
        {
            m_root = aRoot;
            m_current = aRoot;
        }

        public XmlElement CurrentElement
        {
            get { return m_current; }
        }

        public bool NextContentNode()
        {
            XmlNode node = m_current.FirstChild ?? NextAfter(m_current);
            while (node != null && !(node is XmlElement))
            {
                node = node.FirstChild ?? NextAfter(node);
            }
            if (node == null)
            {
                return false;
            }
            m_current = (XmlElement)node;
            return true;
        }

        public int ReadIntAttribute(string aName, int aDefault)
        {
            string text = ReadStringAttribute(aName, null);
            return text == null ? aDefault : int.Parse(text, CultureInfo.InvariantCulture);
        }

        public bool ReadBooleanAttribute(string aName, bool aDefault)
        {
            string text = ReadStringAttribute(aName, null);
            return text == null ? aDefault : bool.Parse(text);
        }

        public string ReadStringAttribute(string aName, string aDefault)
        {
            return m_current.HasAttribute(aName) ? m_current.GetAttribute(aName) : aDefault;
        }

        private XmlNode NextAfter(XmlNode aNode)
        {
            for (XmlNode node = aNode; node != null && node != m_root; node = node.ParentNode)
            {
                if (node.NextSibling != null)
                {
                    return node.NextSibling;
                }
            }
            return null;
        }
    }
}
