using System.Xml;


namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// ROBOT TO UI COMMAND. This class describes a message from the robot that
    /// contains the datasources for a specific reference job.  The datasources
    /// describe the asset information for an inspection object which uniquely
    /// identifies the part to be inspected
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class DataSourceReplyMsg : Message
    {
        private string _jobName;
        private bool _success;
        private XmlElement _dataSources;
        private string _notes;

        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public XmlElement DataSources
        {
            get { return _dataSources; }
            set { _dataSources = value; }
        }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataSourceReplyMsg()
            :
        base(UIMessageIDs.DATA_SOURCE_REPLY_MSG_ID)
        {
            // Each field is registered with the base message in the constructor. The stored value
            // is whatever AddMessageElement returns for the element name.
            _jobName = AddMessageElement("JobName", _jobName);
            _success = AddMessageElement("Success", _success);
            _dataSources = AddMessageElement("DataSources", _dataSources);
            _notes = AddMessageElement("Notes", _notes);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // Elements are re-added with their current values just before the message is finished,
            // so property changes made after construction are sent.
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Success", _success);
            AddMessageElement("DataSources", _dataSources);
            AddMessageElement("Notes", _notes);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown must start before any element is read. Element names must match those
            // used in Pack for the fields to be filled.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Success", ref _success);
            // DataSources arrives as an XML element rather than a string, keeping the asset
            // description structured.
            GetMessageElement("DataSources", ref _dataSources);
            GetMessageElement("Notes", ref _notes);
        }
    }
}
