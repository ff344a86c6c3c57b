/*
 * Names a camera and a scanhead as two string elements of a Message, registered in the
 * constructor, written by Pack and read back by Unpack under the same names.
 */
using System.Drawing.Imaging;

namespace UICommon
{
    public class ReleaseHardwareMsg : Message
    {
        private string _camera;
        private string _scanhead;

        public string Camera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        public string Scanhead
        {
            get { return _scanhead; }
            set { _scanhead = value; }
        }

        /// <summary>
        /// Both fields are null when they are registered, and each is then set from
        /// AddMessageElement's return value.
        /// </summary>
        public ReleaseHardwareMsg() : base(UIMessageIDs.RELEASE_HARDWARE_MSG_ID)
        {
            _camera = AddMessageElement("Camera", _camera);
            _scanhead = AddMessageElement("Scanhead", _scanhead);
        }

        public override byte[] Pack()
        {
            AddMessageElement("Camera", _camera);
            AddMessageElement("Scanhead", _scanhead);
            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("Camera", ref _camera);
            GetMessageElement("Scanhead", ref _scanhead);
        }
    }
}
