/*
 * Carries a job name and a job as an XML element, using the same key-based add and get steps on
 * Message as the reply message. Pack adds both fields before EndMessageBuildup returns the bytes,
 * and Unpack reads them by key.
 */
using System.Xml;

namespace UICommon
{
    public class ValidateJobRequestMsg : Message
    {
        public ValidateJobRequestMsg() :
            base(UIMessageIDs.VALIDATE_JOB_REQUEST_MSG_ID)
        {
            _jobName = AddMessageElement("JobName", _jobName);
            _job = AddMessageElement("Job", _job);
        }

        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }

        public XmlElement Job
        {
            get { return _job; }
            set { _job = value; }
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Job", _job);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Reads by the same keys used in Pack, only after the breakdown has begun.
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Job", ref _job);
        }

        private string _jobName;
        private XmlElement _job;
    }
}
