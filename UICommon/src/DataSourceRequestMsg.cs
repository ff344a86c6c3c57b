namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// UI TO ROBOT COMMAND. This class describes a message from the UI to the
    /// Robot Manager to get the data sources for a specific reference job.  The
    /// datasources describe the asset information for an inspection object which
    /// uniquely identifies the part to be inspected.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class DataSourceRequestMsg : Message
    {
        private string _jobName;
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }


        public DataSourceRequestMsg()
            : base(UIMessageIDs.DATA_SOURCE_REQUEST_MSG_ID)
        {
            // The job name is registered at construction under the same element name that Pack and
            // Unpack use.
            _jobName = AddMessageElement("JobName", _jobName);
        }

        public override byte[] Pack()
        {
            // This is the only payload field, so the robot manager identifies the reference job by
            // this name alone.
            AddMessageElement("JobName", _jobName);
            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The received text and attachment are handed to the base class before the job name is
            // read from them.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
        }
    }
}
