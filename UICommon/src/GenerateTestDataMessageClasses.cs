using System.Linq;
using System.Windows.Forms;

namespace UICommon
{
    /// <summary>
    /// A GenerateTestDataRequestMsg message class instance is used to make a request to generate a test data image.
    /// </summary>
    public class GenerateTestDataRequestMsg : Message
    {
        // Member variables
        private string _jobName;        // Job name

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }

        // Constructor
        public GenerateTestDataRequestMsg() : base(UIMessageIDs.GENERATE_TEST_DATA_REQUEST_MSG_ID)
        {
            // Registers the element under its name; the same name must be used in Pack and Unpack
            // or the field is not matched.
            _jobName = AddMessageElement("JobName", _jobName);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // Elements are written in the same order as they are registered in the constructor.
            AddMessageElement("JobName", _jobName);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Breakdown must start before any element is read.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
        }
    }
    
    /// <summary>
    /// A GenerateTestDataReplyMsg message class instance is used to reply to a
    /// GenerateTestDataRequestMsg message.
    /// </summary>
    public class GenerateTestDataReplyMsg : Message
    {
        // Member variables
        private bool _success;  // Success
        /// <summary>
        /// Summary and Notes are both free text returned with the result; Success carries the
        /// outcome.
        /// </summary>
        private string _summary; // Summary
        private string _notes;  // Notes

        // Public access definition of member variables.
        public bool Success { get { return _success; } set { _success = value; } }
        public string Summary { get { return _summary; } set { _summary = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }

        // Constructor
        public GenerateTestDataReplyMsg() : base(UIMessageIDs.GENERATE_TEST_DATA_REPLY_MSG_ID)
        {
            // Each field is registered once here with its default value; Pack and Unpack then
            // refer to it by the same element name.
            _success = AddMessageElement("Success", _success);
            _summary = AddMessageElement("Summary", _summary);
            _notes = AddMessageElement("Notes", _notes);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // The element names here must match the constructor and Unpack exactly, because the
            // receiver looks fields up by name.
            AddMessageElement("Success", _success);
            AddMessageElement("Summary", _summary);
            AddMessageElement("Notes", _notes);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Reset the breakdown state for this data before reading the named elements.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Summary", ref _summary);
            GetMessageElement("Notes", ref _notes);
        }
    }

}
