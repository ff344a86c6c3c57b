using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Lookups in job and message documents.
    /// </summary>
    public class XMLUtilities
    {
        /// <summary>
        /// Returns the first element named tag whose attribute has the given value, or null. The
        /// node returned is the document's own, so changes to it change the document.
        /// </summary>
        public static XmlNode GetSingleNodeByTypeAttributeAndAttributeValue(XmlDocument doc, string tag, string attribute, string value)
        {
            foreach (XmlNode node in doc.GetElementsByTagName(tag))
            {
                XmlNode item = node.Attributes.GetNamedItem(attribute);
                if (item != null && item.Value == value)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
