/*
 * Carries the outcome of a save-permissions request as two named elements of a Message tagged with
 * the save-permissions reply ID: a success flag and a notes string. Pack writes them and returns
 * the built bytes, and Unpack reads them back by the same names.
 */
namespace UICommon
{
    public class SavePermissionsReplyMsg : Message
    {
        private bool _success;
        private string _notes;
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

        public SavePermissionsReplyMsg() : base(UIMessageIDs.SAVE_PERMISSIONS_REPLY_MSG_ID)
        {
            // The fields start as false and null, and those are the values handed to
            // AddMessageElement here.
            this._success = AddMessageElement("Success", _success);
            this._notes = AddMessageElement("Notes", _notes);
        }

        public override byte[] Pack()
        {
            AddMessageElement("Success", this._success);
            AddMessageElement("Notes", this._notes);

            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);

            GetMessageElement("Success", ref this._success);
            GetMessageElement("Notes", ref this._notes);
        }
    }
}
