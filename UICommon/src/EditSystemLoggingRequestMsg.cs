using System;
using System.Xml;


namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// UI TO ROBOT COMMAND. This class describes a message from the UI to the robot
    /// manager to cause a change to the system logging settings, either in the
    /// independent logger elements and/or in the overriding global elements.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class EditSystemLoggingRequestMsg : Message
    {
        /// <summary>
        /// The system and data logging settings travel as XML elements. Action is a plain integer
        /// whose meaning is decided by the receiver.
        /// </summary>
        private XmlElement _systemLogging;
        private XmlElement _dataLogging;
        private int _action;

        public XmlElement SystemLogging
        {
            get { return _systemLogging; }
            set { _systemLogging = value; }
        }

        public XmlElement DataLogging
        {
            get { return _dataLogging; }
            set { _dataLogging = value; }
        }

        public int Action
        {
            get { return _action; }
            set { _action = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public EditSystemLoggingRequestMsg()
            :
        base(UIMessageIDs.EDIT_SYSTEM_LOGGING_REQUEST_MSG_ID)
        {
            // All three elements are registered in the constructor, using the same names Pack and
            // Unpack use.
            _systemLogging = AddMessageElement("SystemLogging", _systemLogging);
            _dataLogging = AddMessageElement("DataLogging", _dataLogging);
            _action = AddMessageElement("Action", _action);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // Either XML element may carry changes. Both are always sent alongside Action.
            AddMessageElement("SystemLogging", _systemLogging);
            AddMessageElement("DataLogging", _dataLogging);
            AddMessageElement("Action", _action);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown starts first, and the fields are then read in the same order Pack
            // writes them.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("SystemLogging", ref _systemLogging);
            GetMessageElement("DataLogging", ref _dataLogging);
            GetMessageElement("Action", ref _action);
        }
    }
}
