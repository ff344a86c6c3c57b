/*
 * Carries the reply to a single run as named elements of a Message tagged with the single-run
 * reply ID: the job name, the iteration number, a validity flag, a summary string and the results
 * as an XML element. The constructor passes the five names to AddMessageElement in the same order
 * that Pack writes them and Unpack reads them. Each value is paired with its field only by its
 * name string matching exactly.
 */
using System.Xml;

namespace UICommon
{
    public class SingleRunReplyMsg : Message
    {
        private string _jobName;
        private int _iteration;
        private bool _valid;
        private string _summary;
        private XmlElement _results;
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
        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }
        public string Summary
        {
            get { return _summary; }
            set { _summary = value; }
        }
        public XmlElement Results
        {
            get { return _results; }
            set { _results = value; }
        }

        public SingleRunReplyMsg() : base(UIMessageIDs.SINGLE_RUN_REPLY_MSG_ID)
        {
            this._jobName = AddMessageElement("JobName", _jobName);
            // Iteration is passed as an int and starts at zero, the default for an int field.
            this._iteration = AddMessageElement("Iteration", _iteration);
            this._valid = AddMessageElement("Valid", _valid);
            this._summary = AddMessageElement("Summary", _summary);
            this._results = AddMessageElement("Results", _results);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", this._jobName);
            // Pack reads the fields at call time, so the properties must be set before it is
            // called.
            AddMessageElement("Iteration", this._iteration);
            AddMessageElement("Valid", this._valid);
            AddMessageElement("Summary", this._summary);
            AddMessageElement("Results", this._results);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("JobName", ref this._jobName);
            GetMessageElement("Iteration", ref this._iteration);
            GetMessageElement("Valid", ref this._valid);
            GetMessageElement("Summary", ref this._summary);
            GetMessageElement("Results", ref this._results);
        }
    }
}
