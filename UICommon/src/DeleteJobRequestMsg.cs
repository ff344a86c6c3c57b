namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    ///  This class describes a message from the UI to the Robot Manager to delete
    /// the specified job.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////
    public class DeleteJobRequestMsg : Message
    {
        private string _jobName;
        /// <summary>
        /// Name of job to delete.
        /// </summary>
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public DeleteJobRequestMsg()
            :
        base(UIMessageIDs.DELETE_JOB_REQUEST_MSG_ID)
        {
            // The job name is registered at construction. Its value is taken from the base
            // message's return, not the null field.
            _jobName = AddMessageElement("JobName", _jobName);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // The name is re-added just before finishing, so a JobName set after construction is
            // the one sent.
            AddMessageElement("JobName", _jobName);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown must precede reading the element. The name "JobName" must match the
            // one used in Pack.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
        }
    }
}
