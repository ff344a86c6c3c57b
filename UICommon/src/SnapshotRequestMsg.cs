/*
 * Asks for a snapshot of a given job and iteration, as two named elements of a Message tagged with
 * the snapshot request ID: the job name and the iteration number. Pack writes them and Unpack
 * reads them back by the same names.
 */
namespace UICommon
{
    public class SnapshotRequestMsg : Message
    {
        private string _jobName;
        private int _iteration;
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }
        public int Iteration
        {
            get { return _iteration; }
            set { _iteration = value; }
        }

        public SnapshotRequestMsg() : base(UIMessageIDs.SNAPSHOT_REQUEST_MSG_ID)
        {
            this._jobName = AddMessageElement("JobName", _jobName);
            this._iteration = AddMessageElement("Iteration", _iteration);
        }


        public override byte[] Pack()
        {
            // Both values are read when Pack runs, so JobName and Iteration must be set first.
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("Iteration", this._iteration);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("Iteration", ref this._iteration);
        }
    }
}
