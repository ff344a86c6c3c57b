/*
 * Defines the numeric IDs that tag each message kind, a base class that converts decimal
 * separators in typed XML attributes between the invariant wire culture and the current culture,
 * and a notify message that carries a job name, variable name, iteration and data type. Received
 * text goes through StartMessageBreakdown, which stores it, parses it and localizes the numbers
 * before any element is read back. On the way out, EndMessageBuildup converts the numbers back to
 * invariant form, serializes the document, prefixes a header and appends any attachment bytes.
 * NotifyMsg follows the same add-then-build and load-then-read order, but it derives from Message
 * directly, so it uses that base class's own start and end methods.
 */
using System;
using System.Xml;
using System.Text; 
using System.Globalization;
using System.Windows.Forms;

using System.Xml.Serialization;
using System.IO;

namespace UICommon
{
    /// <summary>
    /// Holds the ID numbers of the messages exchanged between the clients.
    /// </summary>
    public class UIMessageIDs
    {
        #region ID numbers

        /// <summary>
        /// All members are static, so an instance carries no state.
        /// </summary>
        public UIMessageIDs()
        {
        }

        /// <summary>
        /// Requests and replies mostly come in pairs, with the reply one above its request (1001
        /// request, 1002 reply). The values skip ranges such as 1010–1011, so the set is not one
        /// contiguous block.
        /// </summary>
        public static readonly int DATA_SOURCE_REQUEST_MSG_ID                  = 1001;
        public static readonly int DATA_SOURCE_REPLY_MSG_ID                    = 1002;
        public static readonly int JOB_LIST_REQUEST_MSG_ID                     = 1003;
        public static readonly int JOB_LIST_REPLY_MSG_ID                       = 1004;
        public static readonly int JOB_DESCRIPTION_REQUEST_MSG_ID              = 1005;
        public static readonly int JOB_DESCRIPTION_REPLY_MSG_ID                = 1006;
        /// <summary>
        /// Notify has no reply partner, and neither do release-hardware, shutdown and abort below.
        /// </summary>
        public static readonly int NOTIFY_MSG_ID                               = 1007;
        public static readonly int FETCH_DATA_REQUEST_MSG_ID                   = 1008;
        public static readonly int FETCH_DATA_REPLY_MSG_ID                     = 1009;
        public static readonly int HARDWARE_CONFIGURATION_REQUEST_MSG_ID       = 1012;
        public static readonly int HARDWARE_CONFIGURATION_REPLY_MSG_ID         = 1013;
        public static readonly int SINGLE_RUN_REQUEST_MSG_ID                   = 1016;
        public static readonly int SINGLE_RUN_REPLY_MSG_ID                     = 1017;
        public static readonly int SAVE_JOB_REQUEST_MSG_ID                     = 1018;
        public static readonly int SAVE_JOB_REPLY_MSG_ID                       = 1019;
        public static readonly int RUN_JOB_REQUEST_MSG_ID                      = 1020;
        public static readonly int RUN_JOB_REPLY_MSG_ID                        = 1021;

        /// <summary>
        /// In this pair the reply holds the lower number, 1048, and the request holds 1049.
        /// </summary>
        public static readonly int GENERATE_TEST_DATA_REPLY_MSG_ID             = 1048;
        public static readonly int GENERATE_TEST_DATA_REQUEST_MSG_ID           = 1049;
        public static readonly int RELEASE_HARDWARE_MSG_ID                     = 1050;

        public static readonly int QUICK_CAMERA_CAL_REQUEST_MSG_ID             = 1051;
        public static readonly int QUICK_CAMERA_CAL_REPLY_MSG_ID               = 1052;
        public static readonly int LOAD_GET_IMAGE_REQUEST_MSG_ID               = 1053;
        public static readonly int LOAD_GET_IMAGE_REPLY_MSG_ID                 = 1054;

        public static readonly int LOAD_JOB_REQUEST_MSG_ID                     = 1055;
        public static readonly int LOAD_JOB_REPLY_MSG_ID                       = 1056;

        public static readonly int IMPORT_JOB_REQUEST_MSG_ID                   = 1057;
        public static readonly int IMPORT_JOB_REPLY_MSG_ID                     = 1058;
        public static readonly int EXPORT_JOB_REQUEST_MSG_ID                   = 1059;
        public static readonly int EXPORT_JOB_REPLY_MSG_ID                     = 1060;
        public static readonly int SAVE_PATTERN_REQUEST_MSG_ID                 = 1061;
        public static readonly int SAVE_PATTERN_REPLY_MSG_ID                   = 1062;
        public static readonly int VALIDATE_JOB_REQUEST_MSG_ID                 = 1063;
        public static readonly int VALIDATE_JOB_REPLY_MSG_ID                   = 1064;

        public static readonly int SAVE_PERMISSIONS_REQUEST_MSG_ID             = 1065;
        public static readonly int SAVE_PERMISSIONS_REPLY_MSG_ID               = 1066;
        public static readonly int FETCH_PERMISSIONS_REQUEST_MSG_ID            = 1067;
        public static readonly int FETCH_PERMISSIONS_REPLY_MSG_ID              = 1068;
        public static readonly int SNAPSHOT_REQUEST_MSG_ID                     = 1069;
        public static readonly int SNAPSHOT_REPLY_MSG_ID                       = 1070;
        public static readonly int SHUTDOWN_MSG_ID                             = 1071;
        public static readonly int EDIT_SYSTEM_LOGGING_REQUEST_MSG_ID          = 1072;
        public static readonly int EDIT_SYSTEM_LOGGING_REPLY_MSG_ID            = 1073;
        public static readonly int SYSTEM_STATUS_REQUEST_MSG_ID                = 1074;
        public static readonly int SYSTEM_STATUS_REPLY_MSG_ID                  = 1075; 

        public static readonly int MARK_CALIBRATION_PATTERN_REQUEST_MSG_ID     = 1076;
        public static readonly int MARK_CALIBRATION_PATTERN_REPLY_MSG_ID       = 1077;
        public static readonly int CALIBRATION_PLATE_REQUEST_MSG_ID            = 1078;
        public static readonly int CALIBRATION_PLATE_REPLY_MSG_ID              = 1079;

        public static readonly int FETCH_JOB_ITERATIONS_REQUEST_MSG_ID         = 1080;
        public static readonly int FETCH_JOB_ITERATIONS_REPLY_MSG_ID           = 1081;

        public static readonly int SAVE_CALIBRATION_PLATE_REQUEST_MSG_ID       = 1082;
        public static readonly int SAVE_CALIBRATION_PLATE_REPLY_MSG_ID         = 1083;

        public static readonly int DELETE_JOB_REQUEST_MSG_ID                   = 1084;
        public static readonly int DELETE_JOB_REPLY_MSG_ID                     = 1085;

        public static readonly int ABORT_MSG_ID                                = 1092;

        public static readonly int CALIBRATION_INFORMATION_REQUEST_MSG_ID      = 1093;
        public static readonly int CALIBRATION_INFORMATION_REPLY_MSG_ID        = 1094;
        public static readonly int CALIBRATE_SYSTEM_REQUEST_MSG_ID              = 1095;
        public static readonly int CALIBRATE_SYSTEM_REPLY_MSG_ID                = 1096;

        #endregion
    }

    /// <summary>
    /// Base class for messages whose numbers are converted between the current
    /// culture and the invariant wire culture. It extends the Message class.
    /// </summary>
    public abstract class MessageWithLocalization : Message
    {
        /// <summary>
        /// Passes the message ID straight to the Message base.
        /// </summary>
        public MessageWithLocalization(int id)
            : base(id)
        {
        }

        /// <summary>
        /// Stores the raw text and attachment, parses the text, and rewrites decimal separators
        /// from invariant to current culture so that later reads see local number formats.
        /// </summary>
        public void StartMessageBreakdown(string data, byte[] attachment)
        {
            //Keep the data aside.
            _messageData = data;
            _attachment = attachment;

            //Load into XmlDOM form.
            _xmlDoc = new XmlDocument();
            // A fresh document is created before LoadXml. If the text is malformed, LoadXml throws
            // an XmlException, and the stored data and attachment already hold the new input while
            // _xmlDoc is left empty.
            _xmlDoc.LoadXml(data);
                            
            //Convert to use the culture of the class.
            ConvertCulture(_xmlDoc.DocumentElement,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.CultureInfo.CurrentCulture); 
        }

        /// <summary>
        /// Undoes the localization done on receipt, then returns the header, the XML and the
        /// attachment as one byte array.
        /// </summary>
        public byte[] EndMessageBuildup()
        {
            //Convert to wire protocol culture.
            ConvertCulture(_xmlDoc.DocumentElement,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Globalization.CultureInfo.InvariantCulture);
                
            //Now serialize to string.
            XmlSerializer xsSubmit = new XmlSerializer(_xmlDoc.GetType());

            StringBuilder xmlString = new StringBuilder();

            XmlTextWriterFormattedNoDeclaration writer =
                new XmlTextWriterFormattedNoDeclaration(new StringWriter(xmlString));

            //Get rid of the schema tags.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

            // An empty prefix mapped to an empty namespace stops the serializer from adding the
            // xmlns:xsi and xmlns:xsd declarations to the root.
            ns.Add(string.Empty, string.Empty);

            xsSubmit.Serialize(writer,_xmlDoc, ns);

            string xmlStr = xmlString.ToString();

            //Calculate length.
            int attLength = 0;

            // A null attachment is treated as zero length.
            if (Attachment != null)
            {
                attLength = Attachment.Length;
            }

            //Package the string.
            string data = PopulateHeader(xmlStr.Length, attLength);
            // The header is built from the XML character count and the attachment length, then the
            // XML text follows it directly.
            data += xmlStr;                      

            //Create buffer.
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();      

            // ASCIIEncoding replaces characters outside 7-bit ASCII, so only ASCII text survives
            // unchanged.
            if (attLength > 0)
            {
                byte[] data1 = enc.GetBytes(data);

                // The buffer holds the header and XML bytes first, then the attachment. For
                // example, 120 text bytes and a 50-byte attachment give 170 bytes, with the
                // attachment starting at index 120.
                Byte[] buffer = new Byte[data1.Length + Attachment.Length];

                for (int i = 0; i < data1.Length; i++)
                {
                    buffer[i] = data1[i];
                }

                for (int tc = 0; tc < Attachment.Length; tc++)
                {
                    // Attachment bytes are offset by the text length so they land right after the
                    // XML.
                    buffer[tc + data1.Length] = Attachment[tc];
                }

                return buffer;
            }
            else
            {
                // With no attachment, the result is just the encoded header and XML.
                return enc.GetBytes(data);
            }
        }
        /// <summary>
        /// Walks the tree depth-first under rootElement and swaps each decimal separator from
        /// fromCulture's form to toCulture's. When both cultures use the same separator, the values
        /// come out unchanged.
        /// </summary>
        private void ConvertCulture(XmlElement rootElement, CultureInfo fromCulture, CultureInfo toCulture)
        {
            string oldSeparator = fromCulture.NumberFormat.NumberDecimalSeparator;
            string newSeparator = toCulture.NumberFormat.NumberDecimalSeparator;
            string newValue = "";

            // A document with no root element, such as an empty one, is left as is.
            if (rootElement == null)
            {
                return;
            }

            // Only the children are examined, so the root's own attributes are never converted.
            XmlNodeList childElements = rootElement.ChildNodes;

            foreach (XmlNode child in childElements)
            {
                // An element takes part only if it carries the type attribute. When it does, every
                // one of its attributes is rewritten, not just a numeric one.
                if (child.Attributes.GetNamedItem(UIXMLTags.TYPE_TAG) != null)
                {                    
                    foreach (XmlNode attribute in child.Attributes)
                    {
                        // Plain text replacement: going from invariant to a culture with a comma,
                        // "3.25" becomes "3,25". Any other "." in a string attribute of the same
                        // element changes too, and group separators are not touched.
                        newValue = attribute.Value.Replace(oldSeparator, newSeparator);

                        attribute.Value = newValue;
                    }
                }

                // Recursion reaches grandchildren whether or not the parent had the type
                // attribute.
                ConvertCulture((XmlElement)child, fromCulture, toCulture);
            }
        }
    }


    /// <summary>
    /// Notification message telling a client that a job variable has a new value
    /// for a given iteration.
    /// </summary>
    public class NotifyMsg : Message
    {
        /// <summary>
        /// Backing fields are also passed by reference to GetMessageElement during Unpack.
        /// </summary>
        private string _jobName;
        private string _variableName;
        private int _iteration;
        private string _dataType;

        /// <summary>
        /// This is the Job's name.
        /// </summary>
        public string JobName
        {
            set { _jobName = value; }
            get { return _jobName; }
        }

        /// <summary>
        /// The variable's name is the name of the variable in the job.
        /// </summary>
        public string VariableName
        {
            set { _variableName = value; }
            get { return _variableName; }
        }

        /// <summary>
        /// This is the iteration of the job. Should match the iteration that
        /// was sent with the variable name in this notify msg.
        /// </summary>
        public int Iteration
        {
            set { _iteration = value; }
            get { return _iteration; }
        }

        /// <summary>
        /// This is the variable's data type, so we know what type to cast it to. The
        /// type is in string format.
        /// </summary>
        public string DataType
        {
            set { _dataType = value; }
            get { return _dataType; }
        }

        /// <summary>
        /// Constructor sets the message ID to the right value.
        /// </summary>
        public NotifyMsg()
            : base(UIMessageIDs.NOTIFY_MSG_ID)
        {
            // Each field is passed through AddMessageElement under its element name, and the
            // returned value is stored back. At this point the fields still hold their defaults:
            // null strings and 0.
            _jobName       = AddMessageElement("JobName", _jobName);
            _variableName  = AddMessageElement("VariableName", _variableName);
            _iteration     = AddMessageElement("Iteration", _iteration);
            _dataType      = AddMessageElement("DataType", _dataType);
        }

        /// <summary>
        /// This function will complete the work to change this message 
        /// into bytes to be sent to a connected client. 
        /// </summary>
        /// <returns>The byte representation of the message.</returns>
        public override byte[] Pack()
        {
            // Adds the current field values again and ignores the returned values. The element
            // names must match the ones Unpack reads, or the values will not round-trip.
            AddMessageElement("JobName", _jobName);
            AddMessageElement("VariableName", _variableName);
            AddMessageElement("Iteration", _iteration);
            AddMessageElement("DataType", _dataType);

            // The bytes come from Message's EndMessageBuildup, since this class does not derive
            // from MessageWithLocalization.
            return EndMessageBuildup();
        }

        /// <summary>
        /// This function will convert from the received message string to this
        /// objects members.
        /// </summary>
        /// <param name="data">The received message.</param>
        /// <param name="attachment">The received attachment.</param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Must run before the reads below so the received text is loaded for them.
            StartMessageBreakdown(data, attachment);
            
            // Each call writes through ref into the field for the matching element name. The names
            // and order mirror Pack.
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("VariableName", ref _variableName);
            GetMessageElement("Iteration", ref _iteration);
            GetMessageElement("DataType", ref _dataType);
        }
    }
}
