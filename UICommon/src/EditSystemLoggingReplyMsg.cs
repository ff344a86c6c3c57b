using System;
using System.Xml;


namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// ROBOT TO UI COMMAND. This class describes a message from the robot that
    /// contains the current settings of the various system logging attributes for
    /// all the system loggers, essentially it describes the system logging.xml file.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class EditSystemLoggingReplyMsg : Message
    {
        /// <summary>
        /// This reply mirrors the request's three fields and adds Success and Notes to report the
        /// outcome.
        /// </summary>
        private XmlElement _systemLogging;
        private XmlElement _dataLogging;
        private int _action;
        private bool _success;
        private string _notes;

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

        /// <summary>
        /// Constructor.
        /// </summary>
        public EditSystemLoggingReplyMsg()
            :
        base(UIMessageIDs.EDIT_SYSTEM_LOGGING_REPLY_MSG_ID)
        {
            // The element names here must stay identical to those in the request message, so the
            // two sides share a schema.
            _systemLogging = AddMessageElement("SystemLogging", _systemLogging);
            _dataLogging = AddMessageElement("DataLogging", _dataLogging);
            _action = AddMessageElement("Action", _action);
            _success = AddMessageElement("Success", _success);
            _notes = AddMessageElement("Notes", _notes);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // Five elements are sent, and Unpack must read the same five names.
            AddMessageElement("SystemLogging", _systemLogging);
            AddMessageElement("DataLogging", _dataLogging);
            AddMessageElement("Action", _action);
            AddMessageElement("Success", _success);
            AddMessageElement("Notes", _notes);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown must start before reading. A name mismatch would leave that field
            // unfilled.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("SystemLogging", ref _systemLogging);
            GetMessageElement("DataLogging", ref _dataLogging);
            GetMessageElement("Action", ref _action);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Notes", ref _notes);
        }
    }
}
