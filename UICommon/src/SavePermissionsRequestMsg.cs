/*
 * Carries a permissions definition as one XML element named Permissions in a Message tagged with
 * the save-permissions request ID. Pack writes it and returns the bytes from EndMessageBuildup,
 * and Unpack reads it back after starting the breakdown.
 */
using System.Xml;

namespace UICommon
{
    public class SavePermissionsRequestMsg : Message
    {
        private XmlElement _permissions;
        public XmlElement Permissions
        {
            get { return _permissions; }
            set { _permissions = value; }
        }

        public SavePermissionsRequestMsg() : base(UIMessageIDs.SAVE_PERMISSIONS_REQUEST_MSG_ID)
        {
            this._permissions = AddMessageElement("Permissions", _permissions);
        }

        public override byte[] Pack()
        {
            AddMessageElement("Permissions", this._permissions);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("Permissions", ref this._permissions);
        }
    }
}
