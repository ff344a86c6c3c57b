using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Base class of every message. A message is an XML document whose root element is
    /// UIXMLTags.MESSAGE_TAG, carrying the message id in its UIXMLTags.TYPE_TAG attribute. Each
    /// field is a child element of the root: a single value is held in the VALUE_TAG attribute of
    /// an element whose TYPE_TAG names its type, and an XML payload is held as the children of its
    /// element. Numbers are written and read in the current culture.
    /// </summary>
    public abstract class Message
    {
        protected XmlDocument _xmlDoc;
        protected string _messageData;
        protected byte[] _attachment;

        /// <summary>
        /// Raw bytes sent after the XML text.
        /// </summary>
        public byte[] Attachment
        {
            get { return _attachment; }
            set { _attachment = value; }
        }

        public Message(int id)
        {
            _xmlDoc = new XmlDocument();
            XmlElement root = _xmlDoc.CreateElement(UIXMLTags.MESSAGE_TAG);
            root.SetAttribute(UIXMLTags.TYPE_TAG, id.ToString(CultureInfo.InvariantCulture));
            _xmlDoc.AppendChild(root);
        }

        public abstract byte[] Pack();

        public abstract void Unpack(ref string data, ref byte[] attachment);

        #region Framing

        /// <summary>
        /// Frame header read by NetworkInterface: a first line, the length of the XML and the
        /// attachment together, the attachment length, then a blank line.
        /// </summary>
        protected string PopulateHeader(int xmlLength, int attachmentLength)
        {
            return "UIMessage\n"
                + "Content-Length: " + (xmlLength + attachmentLength) + "\n"
                + "Attachment-Length: " + attachmentLength + "\n"
                + "\n";
        }

        /// <summary>
        /// Keeps the received data aside and loads it into _xmlDoc; must come before any
        /// GetMessageElement call.
        /// </summary>
        public void StartMessageBreakdown(string data, byte[] attachment)
        {
            _messageData = data;
            _attachment = attachment;

            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml(data);
        }

        /// <summary>
        /// Serializes _xmlDoc behind its header, followed by the attachment bytes.
        /// </summary>
        public byte[] EndMessageBuildup()
        {
            StringBuilder xmlString = new StringBuilder();
            using (XmlTextWriterFormattedNoDeclaration writer =
                new XmlTextWriterFormattedNoDeclaration(new StringWriter(xmlString)))
            {
                _xmlDoc.DocumentElement.WriteTo(writer);
            }

            int attLength = (_attachment == null) ? 0 : _attachment.Length;
            byte[] text = Encoding.ASCII.GetBytes(PopulateHeader(xmlString.Length, attLength) + xmlString);

            byte[] buffer = new byte[text.Length + attLength];
            Buffer.BlockCopy(text, 0, buffer, 0, text.Length);
            if (attLength > 0)
            {
                Buffer.BlockCopy(_attachment, 0, buffer, text.Length, attLength);
            }
            return buffer;
        }

        #endregion

        #region Elements

        /// <summary>
        /// A null value is stored, and returned, as an empty string.
        /// </summary>
        public string AddMessageElement(string name, string value)
        {
            value = value ?? "";
            AddValueElement(name, UIXMLTags.STRING_TAG, value);
            return value;
        }

        public int AddMessageElement(string name, int value)
        {
            AddValueElement(name, UIXMLTags.INT_TAG, value.ToString(CultureInfo.CurrentCulture));
            return value;
        }

        public double AddMessageElement(string name, double value)
        {
            AddValueElement(name, UIXMLTags.DOUBLE_TAG, value.ToString("R", CultureInfo.CurrentCulture));
            return value;
        }

        public bool AddMessageElement(string name, bool value)
        {
            AddValueElement(name, UIXMLTags.BOOL_TAG, value.ToString());
            return value;
        }

        /// <summary>
        /// The children of value become the payload. A null value gives an empty element that the
        /// caller can append to; the element in the document is returned.
        /// </summary>
        public XmlElement AddMessageElement(string name, XmlElement value)
        {
            XmlElement old = FindElement(name);
            if (value != null && value == old)
            {
                return value;
            }

            XmlElement element = _xmlDoc.CreateElement(name);
            if (value != null)
            {
                foreach (XmlAttribute attribute in value.Attributes)
                {
                    element.Attributes.Append((XmlAttribute)_xmlDoc.ImportNode(attribute, true));
                }
                foreach (XmlNode child in value.ChildNodes)
                {
                    element.AppendChild(_xmlDoc.ImportNode(child, true));
                }
            }
            PutElement(element, old);
            return element;
        }

        public void GetMessageElement(string name, ref string value)
        {
            string text = GetValue(name);
            if (text != null)
            {
                value = text;
            }
        }

        public void GetMessageElement(string name, ref int value)
        {
            string text = GetValue(name);
            if (text != null)
            {
                value = int.Parse(text, CultureInfo.CurrentCulture);
            }
        }

        public void GetMessageElement(string name, ref double value)
        {
            string text = GetValue(name);
            if (text != null)
            {
                value = double.Parse(text, CultureInfo.CurrentCulture);
            }
        }

        public void GetMessageElement(string name, ref bool value)
        {
            string text = GetValue(name);
            if (text != null)
            {
                value = bool.Parse(text);
            }
        }

        public void GetMessageElement(string name, ref XmlElement value)
        {
            XmlElement element = FindElement(name);
            if (element != null)
            {
                value = element;
            }
        }

        private void AddValueElement(string name, string type, string value)
        {
            XmlElement element = _xmlDoc.CreateElement(name);
            element.SetAttribute(UIXMLTags.TYPE_TAG, type);
            element.SetAttribute(UIXMLTags.VALUE_TAG, value);
            PutElement(element, FindElement(name));
        }

        /// <summary>
        /// Replaces the element of the same name, keeping its place, or appends to the root.
        /// </summary>
        private void PutElement(XmlElement element, XmlElement old)
        {
            if (old != null)
            {
                _xmlDoc.DocumentElement.ReplaceChild(element, old);
            }
            else
            {
                _xmlDoc.DocumentElement.AppendChild(element);
            }
        }

        private XmlElement FindElement(string name)
        {
            foreach (XmlNode node in _xmlDoc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement && node.Name == name)
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }

        /// <summary>
        /// The VALUE_TAG text of the named element, or null when the element or the value is
        /// missing.
        /// </summary>
        private string GetValue(string name)
        {
            XmlElement element = FindElement(name);
            if (element == null || !element.HasAttribute(UIXMLTags.VALUE_TAG))
            {
                return null;
            }
            return element.GetAttribute(UIXMLTags.VALUE_TAG);
        }

        #endregion
    }
}
