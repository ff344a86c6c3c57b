using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// A ImportJobRequestMsg message class instance is used to make a request to import the job with a specified name.
    /// </summary>
    public class ImportJobRequestMsg : Message
    {
        // Member variables
        private string _jobName;        // Job name

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }

        // Constructor
        public ImportJobRequestMsg() : base(UIMessageIDs.IMPORT_JOB_REQUEST_MSG_ID)
        {
            // The job name is the only payload; it selects which job gets imported.
            _jobName = AddMessageElement("JobName", _jobName);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // The name written here must match the name read in Unpack.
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
    /// A ImportJobReplyMsg message class instance is used to reply to an ImportJobRequestMsg message.
    /// </summary>
    public class ImportJobReplyMsg : Message
    {
        // Member variables
        private string _jobName;        // Job name
        /// <summary>
        /// The imported job's XML travels as a single element.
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
        public ImportJobReplyMsg() : base(UIMessageIDs.IMPORT_JOB_REPLY_MSG_ID)
        {
            // Registers the four reply fields; their names are shared with Pack and Unpack.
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
            // Reads back the same names in the same order that Pack writes them.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Job", ref _job);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Notes", ref _notes);
        }
    }
}
