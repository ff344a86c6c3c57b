namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// ROBOT TO UI COMMAND. This class describes a message back to the UI  when
    /// a "export reference job" message was processed by the robot manager.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class ExportJobReplyMsg : Message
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

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExportJobReplyMsg()
            :
        base(UIMessageIDs.EXPORT_JOB_REPLY_MSG_ID)
        {
            // The constructor registers the job name, the success flag and the notes under fixed
            // element names.
            _jobName = AddMessageElement("JobName", _jobName);
            _success = AddMessageElement("Success", _success);
            _notes = AddMessageElement("Notes", _notes);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // Current property values are written just before the message is finished, in the
            // order Unpack reads them.
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Success", _success);
            AddMessageElement("Notes", _notes);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown is started before reading. The element names must match those in Pack
            // exactly.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Notes", ref _notes);
        }
    }
}
