using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// JobDescriptionRequestMsg message class.
    /// </summary>
    public class JobDescriptionRequestMsg : Message
    {
        // Member variables
        private string _jobName;        // Job name

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }

        // Constructor
        public JobDescriptionRequestMsg() : base(UIMessageIDs.JOB_DESCRIPTION_REQUEST_MSG_ID)
        {
            // The job name selects which job's description is returned.
            _jobName = AddMessageElement("JobName", _jobName);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // Must use the same element name as the constructor and Unpack.
            AddMessageElement("JobName", _jobName);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Breakdown must start before JobName is read.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
        }
    }
    
    /// <summary>
    /// JobDescriptionReplyMsg message class.
    /// </summary>
    public class JobDescriptionReplyMsg : Message
    {
        // Member variables
        private string _jobName;        // Job name
        /// <summary>
        /// The full job definition is returned as one XML element.
        /// </summary>
        private XmlElement _job;		// Job
        private bool _success;	        // Success
        private string _notes;          // Notes

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }
        public XmlElement Job { get { return _job; } set { _job = value; } }
        public bool Success { get { return _success; } set { _success = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }

        // Constructor
        public JobDescriptionReplyMsg() : base(UIMessageIDs.JOB_DESCRIPTION_REPLY_MSG_ID)
        {
            // Registers the reply fields by name; Pack and Unpack must use the same names.
            _jobName = AddMessageElement("JobName", _jobName);
            _job = AddMessageElement("Job", _job);
            _success = AddMessageElement("Success", _success);
            _notes = AddMessageElement("Notes", _notes);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // The order matches the constructor registration.
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Job", _job);
            AddMessageElement("Success", _success);
            AddMessageElement("Notes", _notes);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Reads the same names that Pack writes.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Job", ref _job);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Notes", ref _notes);
        }
    }
}
