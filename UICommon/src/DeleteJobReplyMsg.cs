namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  This class describes a message from the Robot Manager to the UI to in
    /// response to a delete job request.  The delete job request has to deal
    /// with the problem of deleting a job when the job has been loaded by another
    /// user.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////
    public class DeleteJobReplyMsg : Message
    {
        private string _jobName;
        private bool _success;
        private string _notes;

        /// <summary>
        /// Name of job to delete.
        /// </summary>
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }


        /// <summary>
        /// Indication of whether job was deleted or not.
        /// </summary>
        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }


        /// <summary>
        /// Text describing why job was not deleted.
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }
 

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeleteJobReplyMsg()
            :
        base(UIMessageIDs.DELETE_JOB_REPLY_MSG_ID)
        {
            // The constructor registers all three fields, so the element set is defined before any
            // value is assigned.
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
            // The current property values are written under the same names Unpack reads, in the
            // same order.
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
            // The breakdown is started first. Each GetMessageElement then overwrites the field
            // with the received value.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Success", ref _success);
            // Notes carries the reason the job was not deleted, for example when another user has
            // it loaded.
            GetMessageElement("Notes", ref _notes);
        }
    }
}
