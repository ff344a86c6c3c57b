namespace UICommon
{
    /// <summary>
    /// Element and attribute names shared by the message XML on both ends of the connection.
    /// </summary>
    public class UIXMLTags
    {
        #region Message tags

        /// <summary>
        /// Root element of every message; its TYPE_TAG attribute holds the message id.
        /// </summary>
        public const string MESSAGE_TAG = "Message";
        public const string TYPE_TAG = "Type";
        public const string VALUE_TAG = "Value";

        #endregion

        #region Value type names

        /// <summary>
        /// Written into the TYPE_TAG attribute of an element that holds a single value.
        /// </summary>
        public const string STRING_TAG = "string";
        public const string INT_TAG = "int";
        public const string DOUBLE_TAG = "double";
        public const string BOOL_TAG = "bool";

        #endregion

        #region Image size tags

        public const string HEIGHT_TAG = "Height";
        public const string WIDTH_TAG = "Width";

        #endregion
    }
}
