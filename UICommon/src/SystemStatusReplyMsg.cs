/*
 * Carries the system status as named elements of a Message tagged with the system-status reply ID:
 * the status as an XML element, a success flag and notes. Pack writes the three fields in order
 * and returns the bytes from EndMessageBuildup. Unpack starts a breakdown of the received text and
 * attachment and reads the same names back.
 */
using System.Xml;

namespace UICommon
{
    public class SystemStatusReplyMsg : Message
    {
        private XmlElement _status;
        private bool _success;
        private string _notes;
        public XmlElement Status
        {
            get { return _status; }
            set { _status = value; }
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

        public SystemStatusReplyMsg() : base(UIMessageIDs.SYSTEM_STATUS_REPLY_MSG_ID)
        {
            // Status is passed as an XmlElement and starts as null, like Notes, while Success
            // starts as false.
            this._status = AddMessageElement("Status", _status);
            this._success = AddMessageElement("Success", _success);
            this._notes = AddMessageElement("Notes", _notes);
        }

        public override byte[] Pack()
        {
            AddMessageElement("Status", this._status);
            AddMessageElement("Success", this._success);
            AddMessageElement("Notes", this._notes);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("Status", ref this._status);
            GetMessageElement("Success", ref this._success);
            GetMessageElement("Notes", ref this._notes);
        }
    }
}
