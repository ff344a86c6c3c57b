/*
 * Carries the reply to a save-pattern request as named elements of a Message tagged with the
 * save-pattern reply ID: the job and pattern names, a success flag and notes. Pack writes the four
 * fields under their names and returns the bytes from EndMessageBuildup, and Unpack reads them
 * back after StartMessageBreakdown.
 */
namespace UICommon
{
    public class SavePatternReplyMsg : Message
    {
        private string _jobName;
        private string _patternName;
        private bool _success;
        private string _notes;
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }
        public string PatternName
        {
            get { return _patternName; }
            set { _patternName = value; }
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

        public SavePatternReplyMsg() : base(UIMessageIDs.SAVE_PATTERN_REPLY_MSG_ID)
        {
            this._jobName = AddMessageElement("JobName", _jobName);
            this._patternName = AddMessageElement("PatternName", _patternName);
            this._success = AddMessageElement("Success", _success);
            this._notes = AddMessageElement("Notes", _notes);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("PatternName", this._patternName);
            AddMessageElement("Success", this._success);
            AddMessageElement("Notes", this._notes);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown is started on the received text and attachment before the four reads.
            // Each read then fills its field through a ref argument, by element name.
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("PatternName", ref this._patternName);
            GetMessageElement("Success", ref this._success);
            GetMessageElement("Notes", ref this._notes);
        }
    }
}
