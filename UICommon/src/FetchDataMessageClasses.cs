using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Asks the engine for the value of one job variable (tap) at a given iteration.
    /// </summary>
    public class FetchDataRequestMsg : Message
    {
        // Member variables
        private string _jobName;
        private string _variableName;
        private int _iteration;

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }
        public string VariableName { get { return _variableName; } set { _variableName = value; } }
        public int Iteration { get { return _iteration; } set { _iteration = value; } }

        // Constructor
        public FetchDataRequestMsg() : base(UIMessageIDs.FETCH_DATA_REQUEST_MSG_ID)
        {
            _jobName = AddMessageElement("JobName", _jobName);
            _variableName = AddMessageElement("VariableName", _variableName);
            _iteration = AddMessageElement("Iteration", _iteration);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("VariableName", _variableName);
            AddMessageElement("Iteration", _iteration);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("VariableName", ref _variableName);
            GetMessageElement("Iteration", ref _iteration);
        }
    }

    /// <summary>
    /// Reply to a fetch data request: the variable's value and the units (such as "Workspace",
    /// "MM", "Inches", "Radians", "Degrees") it is expressed in. Image pixels travel as the
    /// attachment.
    /// </summary>
    public class FetchDataReplyMsg : Message
    {
        // Member variables
        private string _jobName;
        private string _varName;
        private int _iteration;
        private DataContainer _dataValue = new DataContainer();
        private string _angleUnits;
        private string _distanceUnits;

        // Public access definition of member variables.
        public string JobName { get { return _jobName; } set { _jobName = value; } }
        public string VarName { get { return _varName; } set { _varName = value; } }
        public int Iteration { get { return _iteration; } set { _iteration = value; } }
        public DataContainer DataValue { get { return _dataValue; } set { _dataValue = value; } }
        public string AngleUnits { get { return _angleUnits; } set { _angleUnits = value; } }
        public string DistanceUnits { get { return _distanceUnits; } set { _distanceUnits = value; } }

        // Constructor
        public FetchDataReplyMsg() : base(UIMessageIDs.FETCH_DATA_REPLY_MSG_ID)
        {
            _jobName = AddMessageElement("JobName", _jobName);
            _varName = AddMessageElement("VarName", _varName);
            _iteration = AddMessageElement("Iteration", _iteration);
            _angleUnits = AddMessageElement("AngleUnits", _angleUnits);
            _distanceUnits = AddMessageElement("DistanceUnits", _distanceUnits);
        }

        // Packs the member variables into a message string; the value is written under DataValue.
        public override byte[] Pack()
        {
            AddMessageElement("JobName", _jobName);
            AddMessageElement("VarName", _varName);
            AddMessageElement("Iteration", _iteration);
            AddMessageElement("AngleUnits", _angleUnits);
            AddMessageElement("DistanceUnits", _distanceUnits);
            XmlElement dataValue = AddMessageElement("DataValue", (XmlElement)null);
            this.Attachment = _dataValue.Write(dataValue);
            AddMessageElement("DataValue", dataValue);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("JobName", ref _jobName);
            GetMessageElement("VarName", ref _varName);
            GetMessageElement("Iteration", ref _iteration);
            GetMessageElement("AngleUnits", ref _angleUnits);
            GetMessageElement("DistanceUnits", ref _distanceUnits);
            XmlElement dataValue = null;
            GetMessageElement("DataValue", ref dataValue);
            _dataValue = DataContainer.Read(dataValue, attachment);
        }
    }
}
