/*
 * Carries the result of a quick camera calibration as a Message with four named elements: a
 * success flag, a summary and two new names. The constructor registers each element, Pack writes
 * the current field values under the same names and returns the bytes from EndMessageBuildup, and
 * Unpack calls StartMessageBreakdown and then reads each element back into its field.
 */
using System.Drawing.Imaging;

namespace UICommon
{
    public class QuickCameraCalibrationReplyMsg : Message
    {
        private bool _success;
        private string _summary;
        private string _newCorrectionFileName;
        private string _newCalibrationName;

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public string Summary
        {
            get { return _summary; }
            set { _summary = value; }
        }

        public string NewCorrectionFileName
        {
            get { return _newCorrectionFileName; }
            set { _newCorrectionFileName = value; }
        }

        public string NewCalibrationName
        {
            get { return _newCalibrationName; }
            set { _newCalibrationName = value; }
        }

        /// <summary>
        /// The fields still hold their defaults here (false and null), so each element is
        /// registered with that value, and each field takes back whatever AddMessageElement
        /// returns.
        /// </summary>
        public QuickCameraCalibrationReplyMsg()
            : base(UIMessageIDs.QUICK_CAMERA_CAL_REPLY_MSG_ID)
        {
            _success = AddMessageElement("Success", _success);
            _summary = AddMessageElement("Summary", _summary);
            _newCorrectionFileName = AddMessageElement("NewCorrectionFileName", _newCorrectionFileName);
            _newCalibrationName = AddMessageElement("NewCalibrationName", _newCalibrationName);
        }

        /// <summary>
        /// Uses the same names and order as Unpack, so a new field needs a matching line in the
        /// constructor, in Pack and in Unpack.
        /// </summary>
        public override byte[] Pack()
        {
            AddMessageElement("Success", _success);
            AddMessageElement("Summary", _summary);
            AddMessageElement("NewCorrectionFileName", _newCorrectionFileName);
            AddMessageElement("NewCalibrationName", _newCalibrationName);
            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Summary", ref _summary);
            GetMessageElement("NewCorrectionFileName", ref _newCorrectionFileName);
            GetMessageElement("NewCalibrationName", ref _newCalibrationName);
        }
    }
}
