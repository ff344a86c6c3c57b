/*
 * Carries a job name, a success flag, a job as an XML element and notes, converted to bytes by
 * Pack and read back from a string plus attachment by Unpack through the inherited Message
 * helpers. Each field is handled under the same string key in the constructor, Pack and Unpack, so
 * a key changed in one place must change in all three.
 */
using System.Xml;

namespace UICommon
{
    public class ValidateJobReplyMsg : Message
    {
        public ValidateJobReplyMsg() :
            base(UIMessageIDs.VALIDATE_JOB_REPLY_MSG_ID)
        {
            // The constructor stores whatever AddMessageElement returns back into each field,
            // while Pack ignores that return value.
            _jobName = AddMessageElement("JobName", _jobName);
            _success = AddMessageElement("Success", _success);
            _job = AddMessageElement("Job", _job);
            _notes = AddMessageElement("Notes", _notes);
        }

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

        public XmlElement Job
        {
            get { return _job; }
            set { _job = value; }
        }

        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Success", _success);
            AddMessageElement("Job", _job);
            AddMessageElement("Notes", _notes);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown must start before any GetMessageElement call, so each field is read
            // after it.
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Job", ref _job);
            GetMessageElement("Notes", ref _notes);
        }

        private string _jobName;
        private bool _success;
        private XmlElement _job;
        private string _notes;
    }
}
