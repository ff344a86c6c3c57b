/*
 * Reports on a run job as a Message holding a job name, a summary, a flag and an XmlElement of
 * results. Each of the four elements is registered in the constructor, rewritten from the fields
 * in Pack before EndMessageBuildup returns the bytes, and read back in Unpack after
 * StartMessageBreakdown.
 */
using System.Drawing.Imaging;
using System.Xml;

namespace UICommon
{
    public class RunJobReplyMsg : Message
    {
        private string _jobName;
        private string _summary;
        private bool _resultsIncluded;
        private XmlElement _results;

        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }

        public string Summary
        {
            get { return _summary; }
            set { _summary = value; }
        }

        /// <summary>
        /// Stored and sent separately from Results; nothing here ties this flag to whether Results
        /// is null.
        /// </summary>
        public bool ResultsIncluded
        {
            get { return _resultsIncluded; }
            set { _resultsIncluded = value; }
        }

        public XmlElement Results
        {
            get { return _results; }
            set { _results = value; }
        }

        public RunJobReplyMsg() : base(UIMessageIDs.RUN_JOB_REPLY_MSG_ID)
        {
            _jobName = AddMessageElement("JobName", _jobName);
            _summary = AddMessageElement("Summary", _summary);
            _resultsIncluded = AddMessageElement("ResultsIncluded", _resultsIncluded);
            _results = AddMessageElement("Results", _results);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Summary", _summary);
            AddMessageElement("ResultsIncluded", _resultsIncluded);
            // Results is passed even when ResultsIncluded is false or Results is null, so the
            // element is written either way.
            AddMessageElement("Results", _results);
            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Summary", ref _summary);
            GetMessageElement("ResultsIncluded", ref _resultsIncluded);
            GetMessageElement("Results", ref _results);
        }
    }
}
