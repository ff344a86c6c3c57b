using System.IO;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Indented XML text writer that leaves out the XML declaration, so a serialized message
    /// starts with its root element.
    /// </summary>
    public class XmlTextWriterFormattedNoDeclaration : XmlTextWriter
    {
        public XmlTextWriterFormattedNoDeclaration(TextWriter writer)
            : base(writer)
        {
            Formatting = Formatting.Indented;
        }

        public override void WriteStartDocument()
        {
            // No declaration
        }

        public override void WriteStartDocument(bool standalone)
        {
            // No declaration
        }
    }
}
