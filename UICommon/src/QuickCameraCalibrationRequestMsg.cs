/*
 * Asks for a quick camera calibration, carrying a workspace file, a correction file, a selected
 * channel, two flags and a calibration job name as named Message elements. The constructor
 * registers all six elements from the fields' default values. Pack rewrites them from the current
 * property values and returns the bytes from EndMessageBuildup. Unpack calls StartMessageBreakdown
 * before reading each element back by reference.
 */
using System.Drawing.Imaging;

namespace UICommon
{
    public class QuickCameraCalibrationRequestMsg : Message
    {
        private string _workspaceFilename;
        private string _correctionFileName;
        private string _selectedChannel;
        private bool _invert;
        private bool _update;
        private string _calibrationJobName;

        public string WorkspaceFilename
        {
            get {return _workspaceFilename;}
            set {_workspaceFilename = value;}
        }
        public string CorrectionFileName
        {
            get {return _correctionFileName;}
            set {_correctionFileName = value;}
        }
        public string SelectedChannel
        {
            get {return _selectedChannel;}
            set{_selectedChannel = value;}
        }

        public bool Invert
        {
            get { return _invert; }
            set { _invert = value; }
        }

        public bool Update
        {
            get { return _update; }
            set { _update = value; }
        }

        public string CalibrationJobName
        {
            get {return _calibrationJobName;}
            set {_calibrationJobName = value;}
        }

        /// <summary>
        /// At this point the strings are null and both flags are false. Each field is reassigned
        /// from AddMessageElement's return, so its starting value is whatever that call gives back.
        /// </summary>
        public QuickCameraCalibrationRequestMsg() : base(UIMessageIDs.QUICK_CAMERA_CAL_REQUEST_MSG_ID)
        {
            _workspaceFilename = AddMessageElement("WorkspaceFilename", _workspaceFilename);
            _correctionFileName = AddMessageElement("CorrectionFileName", _correctionFileName);
            _selectedChannel = AddMessageElement("SelectedChannel", _selectedChannel);
            _invert = AddMessageElement("Invert", _invert);
            _update = AddMessageElement("Update", _update);
            _calibrationJobName = AddMessageElement("CalibrationJobName", _calibrationJobName);
        }

        /// <summary>
        /// Writes the six elements in the same order and with the same names that Unpack reads.
        /// Only values set through the properties before this call reach the output.
        /// </summary>
        public override byte[] Pack()
        {
            AddMessageElement("WorkspaceFilename", _workspaceFilename);
            AddMessageElement("CorrectionFileName", _correctionFileName);
            AddMessageElement("SelectedChannel", _selectedChannel);
            AddMessageElement("Invert", _invert);
            AddMessageElement("Update", _update);
            AddMessageElement("CalibrationJobName", _calibrationJobName);
            return EndMessageBuildup();
        }

        /// <summary>
        /// StartMessageBreakdown is given the data and attachment before any element is read. Each
        /// GetMessageElement call then writes into its field through ref, and the properties expose
        /// the result.
        /// </summary>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            StartMessageBreakdown(data, attachment);
            GetMessageElement("WorkspaceFilename", ref _workspaceFilename);
            GetMessageElement("CorrectionFileName", ref _correctionFileName);
            GetMessageElement("SelectedChannel", ref _selectedChannel);
            GetMessageElement("Invert", ref _invert);
            GetMessageElement("Update", ref _update);
            GetMessageElement("CalibrationJobName", ref _calibrationJobName);
        }
    }
}
