/*
 * Carries a save-job request as named elements of a Message tagged with the save-job request ID:
 * the job name, the job definition as an XML element, a previous name, and the two flags Template
 * and Overwrite. The properties are set first, then Pack writes all five fields in a fixed order
 * and EndMessageBuildup returns the bytes. Unpack starts a breakdown of the received text and
 * attachment and reads the same five names back into the fields.
 */
using System.Xml;

namespace UICommon
{
    public class SaveJobRequestMsg : Message
    {
        private string _jobName;
        private XmlElement _job;
        private string _oldName;
        private bool _template;
        private bool _overwrite;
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
        public string OldName
        {
            get { return _oldName; }
            set { _oldName = value; }
        }
        public bool Template
        {
            get { return _template; }
            set { _template = value; }
        }
        public bool Overwrite
        {
            get { return _overwrite; }
            set { _overwrite = value; }
        }

        public SaveJobRequestMsg() : base(UIMessageIDs.SAVE_JOB_REQUEST_MSG_ID)
        {
            this._jobName = AddMessageElement("JobName", _jobName);
            // Job is passed as an XmlElement, and the result is stored back into the XmlElement
            // field, as with the string and bool fields around it.
            this._job = AddMessageElement("Job", _job);
            this._oldName = AddMessageElement("OldName", _oldName);
            this._template = AddMessageElement("Template", _template);
            this._overwrite = AddMessageElement("Overwrite", _overwrite);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("Job", this._job);
            AddMessageElement("OldName", this._oldName);
            AddMessageElement("Template", this._template);
            AddMessageElement("Overwrite", this._overwrite);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("Job", ref this._job);
            GetMessageElement("OldName", ref this._oldName);
            GetMessageElement("Template", ref this._template);
            GetMessageElement("Overwrite", ref this._overwrite);
        }
    }
}
