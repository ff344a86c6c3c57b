/*
 * Requests the system status, carrying one bool named Clear in a Message tagged with the
 * system-status request ID. Pack writes the flag and Unpack reads it back, and it starts as false.
 */
namespace UICommon
{
    public class SystemStatusRequestMsg : Message
    {
        private bool _clear;
        public bool Clear
        {
            get { return _clear; }
            set { _clear = value; }
        }

        public SystemStatusRequestMsg() : base(UIMessageIDs.SYSTEM_STATUS_REQUEST_MSG_ID)
        {
            this._clear = AddMessageElement("Clear", _clear);
        }

        public override byte[] Pack()
        {
            AddMessageElement("Clear", this._clear);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("Clear", ref this._clear);
        }
    }
}
