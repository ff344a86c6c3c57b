/*
 * Carries a job name, a success flag and a notes string as named elements of a Message tagged with
 * the save-job reply ID. The constructor passes each name to AddMessageElement, Pack writes the
 * current field values under the same names, and Unpack reads them back by those names.
 */
namespace UICommon
{
    public class SaveJobReplyMsg : Message
    {
        private string _jobName;
        private bool _success;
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
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        public SaveJobReplyMsg() : base(UIMessageIDs.SAVE_JOB_REPLY_MSG_ID)
        {
            // Each field is given the value AddMessageElement returns when called with the field's
            // own starting value, null for the strings and false for the flag.
            this._jobName = AddMessageElement("JobName", _jobName);
            this._success = AddMessageElement("Success", _success);
            this._notes = AddMessageElement("Notes", _notes);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("Success", this._success);
            AddMessageElement("Notes", this._notes);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            // These names must match the ones written in Pack, because each value is paired with
            // its field only by the name string.
            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("Success", ref this._success);
            GetMessageElement("Notes", ref this._notes);
        }
    }
}
