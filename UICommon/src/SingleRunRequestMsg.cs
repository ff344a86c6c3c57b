/*
 * Asks for one run of a job, as named elements of a Message tagged with the single-run request ID:
 * the job name, the job definition as an XML element, an iteration number and a run mode. Pack
 * writes the four fields and returns the bytes from EndMessageBuildup. Unpack starts a breakdown
 * of the received text and attachment and reads the same names back.
 */
using System.Xml;

namespace UICommon
{
    public class SingleRunRequestMsg : Message
    {
        private string _jobName;
        private XmlElement _job;
        private int _iteration;
        private int _runMode;         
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
        public int Iteration
        {
            get { return _iteration; }
            set { _iteration = value; }
        }
        public int RunMode
        {
            get { return _runMode; }
            set { _runMode = value; }
        } 

        public SingleRunRequestMsg() : base(UIMessageIDs.SINGLE_RUN_REQUEST_MSG_ID)
        {
            this._jobName = AddMessageElement("JobName", _jobName);
            this._job = AddMessageElement("Job", _job);
            this._iteration = AddMessageElement("Iteration", _iteration);
            // RunMode is a plain int, nothing in this class limits its range, and like Iteration
            // it starts at zero.
            this._runMode = AddMessageElement("RunMode", _runMode);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            AddMessageElement("Job", this._job);
            AddMessageElement("Iteration", this._iteration);
            AddMessageElement("RunMode", this._runMode);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("Job", ref this._job);
            GetMessageElement("Iteration", ref this._iteration);
            GetMessageElement("RunMode", ref this._runMode);
        }
    }
}
