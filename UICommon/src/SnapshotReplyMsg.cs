/*
 * Carries the reply to a snapshot request as named elements of a Message tagged with the snapshot
 * reply ID: the job name and iteration it refers to, the snapshot's path name, a success flag and
 * notes. The constructor, Pack and Unpack use the same five element names. Pack writes the current
 * field values before EndMessageBuildup returns the bytes, and Unpack reads them after
 * StartMessageBreakdown.
 */
namespace UICommon
{
    public class SnapshotReplyMsg : Message
    {
        private string _jobName;
        private int _iteration;
        private string _snapshotPathname;
        private bool _success;
        private string _notes;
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
        public string SnapshotPathname
        {
            get { return _snapshotPathname; }
            set { _snapshotPathname = value; }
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

        public SnapshotReplyMsg() : base(UIMessageIDs.SNAPSHOT_REPLY_MSG_ID)
        {
            this._jobName = AddMessageElement("JobName", _jobName);
            this._iteration = AddMessageElement("Iteration", _iteration);
            // SnapshotPathname is carried as a plain string element, and this class neither checks
            // the path nor touches the file.
            this._snapshotPathname = AddMessageElement("SnapshotPathname", _snapshotPathname);
            this._success = AddMessageElement("Success", _success);
            this._notes = AddMessageElement("Notes", _notes);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("Iteration", this._iteration);
            AddMessageElement("SnapshotPathname", this._snapshotPathname);
            AddMessageElement("Success", this._success);
            AddMessageElement("Notes", this._notes);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            // Iteration is read into an int field, matching the int value Pack writes under the
            // same name.
            GetMessageElement("Iteration", ref this._iteration);
            GetMessageElement("SnapshotPathname", ref this._snapshotPathname);
            GetMessageElement("Success", ref this._success);
            GetMessageElement("Notes", ref this._notes);
        }
    }
}
