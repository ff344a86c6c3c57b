using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// A JobListRequestMsg message class instance is used to get a list of job names.
    /// </summary>
    public class JobListRequestMsg : Message
    {
        // Member variables
        private string _type;           // Type (All, MarkingJobs, TemporaryCorrections, or QRScans)
        /// <summary>
        /// Only meaningful when Type is All; for other types it is expected to be empty.
        /// </summary>
        private string _extension;      // Extension used when type is All, empty otherwise.

        // Public access definition of member variables.
        public string Type { get { return _type; } set { _type = value; } }
        public string Extension { get { return _extension; } set { _extension = value; } }

        // Constructor
        public JobListRequestMsg() : base(UIMessageIDs.JOB_LIST_REQUEST_MSG_ID)
        {
            // Both fields are registered here and must be packed and unpacked under the same
            // names.
            _type = AddMessageElement("Type", _type);
            _extension = AddMessageElement("Extension", _extension);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // The element names are shared with the constructor and Unpack.
            AddMessageElement("Type", _type);
            AddMessageElement("Extension", _extension);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Breakdown must start before the fields are read.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("Type", ref _type);
            GetMessageElement("Extension", ref _extension);
        }
    }
    
    /// <summary>
    /// A JobListReplyMsg message class instance is used to provide a list of job names
    /// and the requested extensions.
    /// </summary>
    public class JobListReplyMsg : Message
    {
        // Member variables
        private XmlElement _jobList;	// Job list (each will include name attribute)
        /// <summary>
        /// Extensions is sent alongside the job list as a separate element.
        /// </summary>
        private bool _success;	        // Success
        private XmlElement _extensions;	// Extensions of folders as needed
        private string _notes;          // Notes

        // Public access definition of member variables.
        public XmlElement JobList { get { return _jobList; } set { _jobList = value; } }
        public bool Success { get { return _success; } set { _success = value; } }
        public XmlElement Extensions { get { return _extensions; } set { _extensions = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }

        // Constructor
        public JobListReplyMsg() : base(UIMessageIDs.JOB_LIST_REPLY_MSG_ID)
        {
            // Registers the four reply fields; the XML payloads carry the list content.
            _jobList = AddMessageElement("JobList", _jobList);
            _success = AddMessageElement("Success", _success);
            _extensions = AddMessageElement("Extensions", _extensions);
            _notes = AddMessageElement("Notes", _notes);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // Any field left out here is not sent, and the receiver keeps its constructor default
            // for it.
            AddMessageElement("JobList", _jobList);
            AddMessageElement("Success", _success);
            AddMessageElement("Extensions", _extensions);
            AddMessageElement("Notes", _notes);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Reads back the same names in the same order that Pack writes them.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobList", ref _jobList);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Extensions", ref _extensions);
            GetMessageElement("Notes", ref _notes);
        }
    }
}
