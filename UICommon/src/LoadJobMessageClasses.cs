using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Asks the engine to load a named job, optionally with XML modifications and unit settings,
    /// and to reply with its command list.
    /// </summary>
    public class LoadJobRequestMsg : Message
    {
        // Member variables
        private string _jobName;
        private int _distanceUnits;
        private int _angleUnits;
        private XmlElement _modifications;

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }
        public int DistanceUnits { get { return _distanceUnits; } set { _distanceUnits = value; } }
        public int AngleUnits { get { return _angleUnits; } set { _angleUnits = value; } }
        public XmlElement Modifications { get { return _modifications; } set { _modifications = value; } }

        // Constructor
        public LoadJobRequestMsg() : this(UIMessageIDs.LOAD_JOB_REQUEST_MSG_ID)
        {
        }

        /// <summary>
        /// Used by the load-get-image request, which carries the same elements under its own id.
        /// </summary>
        protected LoadJobRequestMsg(int id) : base(id)
        {
            _jobName = AddMessageElement("JobName", _jobName);
            _distanceUnits = AddMessageElement("DistanceUnits", _distanceUnits);
            _angleUnits = AddMessageElement("AngleUnits", _angleUnits);
            _modifications = AddMessageElement("Modifications", _modifications);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("DistanceUnits", _distanceUnits);
            AddMessageElement("AngleUnits", _angleUnits);
            AddMessageElement("Modifications", _modifications);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("DistanceUnits", ref _distanceUnits);
            GetMessageElement("AngleUnits", ref _angleUnits);
            GetMessageElement("Modifications", ref _modifications);
        }
    }

    /// <summary>
    /// Reply to a load job request, carrying a summary, a success flag and the job's command list.
    /// </summary>
    public class LoadJobReplyMsg : Message
    {
        // Member variables
        private string _jobName;
        private string _summary;
        private bool _success;
        private XmlElement _commandList;

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }
        public string Summary { get { return _summary; } set { _summary = value; } }
        public bool Success { get { return _success; } set { _success = value; } }
        public XmlElement CommandList { get { return _commandList; } set { _commandList = value; } }

        // Constructor
        public LoadJobReplyMsg() : this(UIMessageIDs.LOAD_JOB_REPLY_MSG_ID)
        {
        }

        /// <summary>
        /// Used by the load-get-image reply, which carries the same elements under its own id.
        /// </summary>
        protected LoadJobReplyMsg(int id) : base(id)
        {
            _jobName = AddMessageElement("JobName", _jobName);
            _summary = AddMessageElement("Summary", _summary);
            _success = AddMessageElement("Success", _success);
            _commandList = AddMessageElement("CommandList", _commandList);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Summary", _summary);
            AddMessageElement("Success", _success);
            AddMessageElement("CommandList", _commandList);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Summary", ref _summary);
            GetMessageElement("Success", ref _success);
            GetMessageElement("CommandList", ref _commandList);
        }
    }
}
