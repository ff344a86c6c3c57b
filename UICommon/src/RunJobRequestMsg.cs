/*
 * Requests that a job be run, as a Message with a job name, a restricted flag, an XmlElement of
 * modifications and two integer unit codes. The constructor registers the five elements with
 * default values. Pack writes the current values in the same order and returns EndMessageBuildup's
 * bytes, and Unpack reads them back after StartMessageBreakdown.
 */
using System.Drawing.Imaging;
using System.Xml;

namespace UICommon
{
    public class RunJobRequestMsg : Message
    {
        private string _jobName;
        private bool _restricted;
        private XmlElement _modifications;
        private int _distanceUnits;
        private int _angleUnits;

        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }

        public bool Restricted
        {
            get { return _restricted; }
            set { _restricted = value; }
        }

        public XmlElement Modifications
        {
            get { return _modifications; }
            set { _modifications = value; }
        }

        /// <summary>
        /// A plain int with no range check here: Pack writes whatever value was set, and Unpack
        /// stores what it reads as given.
        /// </summary>
        public int DistanceUnits
        {
            get { return _distanceUnits; }
            set { _distanceUnits = value; }
        }

        public int AngleUnits
        {
            get { return _angleUnits; }
            set { _angleUnits = value; }
        }

        /// <summary>
        /// Registers JobName and Modifications as null, Restricted as false and both unit codes as
        /// 0, then takes back each field from the call's return.
        /// </summary>
        public RunJobRequestMsg() : base(UIMessageIDs.RUN_JOB_REQUEST_MSG_ID)
        {
            _jobName =  AddMessageElement("JobName", _jobName);
            _restricted = AddMessageElement("Restricted", _restricted);
            _modifications = AddMessageElement("Modifications", _modifications);
            _distanceUnits = AddMessageElement("DistanceUnits", _distanceUnits);
            _angleUnits = AddMessageElement("AngleUnits", _angleUnits);
        }

        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("Restricted", _restricted);
            AddMessageElement("Modifications", _modifications);
            AddMessageElement("DistanceUnits", _distanceUnits);
            AddMessageElement("AngleUnits", _angleUnits);
            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("Restricted", ref _restricted);
            GetMessageElement("Modifications", ref _modifications);
            GetMessageElement("DistanceUnits", ref _distanceUnits);
            GetMessageElement("AngleUnits", ref _angleUnits);
        }
    }
}
