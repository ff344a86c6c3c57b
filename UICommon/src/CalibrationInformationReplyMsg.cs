using System;
using System.Xml;

namespace UICommon
{
    // Class inherits from Message
	public class CalibrationInformationReplyMsg : Message
	{
		/// <summary>
		/// The backing fields are what Pack sends and Unpack overwrites. The properties neither
		/// copy nor validate the values.
		/// </summary>
		private XmlElement _calibrationNameList;
        /// <summary>
        /// Gets or sets the Item source for the cali
        /// </summary>
        public XmlElement CalibrationNameList
        {
            /// <summary>
            /// Gets the item source for the cali
            /// </summary>
            get { return _calibrationNameList; }
            /// <summary>
            /// Sets the item source for the cali
            /// </summary>
            set { _calibrationNameList = value; }
        }
		private string _currentCalibrationName;
        /// <summary>
        /// Gets or sets the current calibration name
        /// </summary>
        public string CurrentCalibrationName
        {
            /// <summary>
            /// Returns the value of the current calibration name
            /// </summary>
            get { return _currentCalibrationName; }
            /// <summary>
            /// Sets the current calibration name
            /// </summary>
            set { _currentCalibrationName = value; }
        }
		private XmlElement _calibrationPlateList;
        /// <summary>
        /// Gets or sets the calibration plate list
        /// </summary>
        public XmlElement CalibrationPlateList
        {
            /// <summary>
            /// Gets the current calibration plate list
            /// </summary>
            get { return _calibrationPlateList; }
            /// <summary>
            /// Sets the current calibration plate list
            /// </summary>
            set { _calibrationPlateList = value; }
        }
		private XmlElement _correctionFileList;
        /// <summary>
        /// Gets or sets the correction file list
        /// </summary>
        public XmlElement CorrectionFileList
        {
            /// <summary>
            /// Returns the correction file list
            /// </summary>
            get { return _correctionFileList; }
            /// <summary>
            /// Sets the correction file list
            /// </summary>
            set { _correctionFileList = value; }
        }
		private string _currentCorrectionFile;
        /// <summary>
        /// Gets or sets the current correction file.
        /// </summary>
        public string CurrentCorrectionFile
        {
            /// <summary>
            /// Gets the current correction file name
            /// </summary>
            get { return _currentCorrectionFile; }
            /// <summary>
            /// Sets the current correction file name
            /// </summary>
            set { _currentCorrectionFile = value; }
        }
		private string _calibrationTemplateName;
        /// <summary>
        /// Gets or sets the calibration template name
        /// </summary>
        public string CalibrationTemplateName
        {
            /// <summary>
            /// Gets the calibration template name
            /// </summary>
            get { return _calibrationTemplateName; }
            /// <summary>
            /// Sets the calibration template name
            /// </summary>
            set { _calibrationTemplateName = value; }
        }
		private string _correctionTemplateName;
        /// <summary>
        /// Gets or sets the correction template name.
        /// </summary>
        public string CorrectionTemplateName
        {
            /// <summary>
            /// Gets the correction template name
            /// </summary>
            get { return _correctionTemplateName; }
            /// <summary>
            /// Sets the correction template name.
            /// </summary>
            set { _correctionTemplateName = value; }
        }
		private bool _flipHorizontal;
        /// <summary>
        /// Gets or sets if to flip horizontal
        /// </summary>
        public bool FlipHorizontal
        {
            /// <summary>
            /// Gets the bool when to flip horizontal
            /// </summary>
            get { return _flipHorizontal; }
            /// <summary>
            /// Sets the bool when to flip horizontal
            /// </summary>
            set { _flipHorizontal = value; }
        }
		private bool _flipVertical;
        /// <summary>
        /// Gets or sets if the Image should be flipped vertically
        /// </summary>
        public bool FlipVertical
        {
            /// <summary>
            /// Gets if the image should be flipped vertically
            /// </summary>
            get { return _flipVertical; }
            /// <summary>
            /// Sets if the image should be fliped vertically
            /// </summary>
            set { _flipVertical = value; }
        }
		private string _currentCalibrationPlate;
        /// <summary>
        /// Gets or sets the Current Calibration Plate
        /// </summary>
        public string CurrentCalibrationPlate
        {
            /// <summary>
            /// Gets the Current Calibration Plate
            /// </summary>
            get { return _currentCalibrationPlate; }
            /// <summary>
            /// Sets the Current Calibration Plate
            /// </summary>
            set { _currentCalibrationPlate = value; }
        }
		private double _workspaceRotation;
        /// <summary>
        /// Gets or sets the Workspace Rotation
        /// </summary>
        public double WorkspaceRotation
        {
            /// <summary>
            /// Gets the Workspace Rotation
            /// </summary>
            get { return _workspaceRotation; }
            /// <summary>
            /// Sets the Workspace Rotation
            /// </summary>
            set { _workspaceRotation = value; }
        }
		private int _fitMode;
        /// <summary>
        /// Gets or sets the Fit Mode for curve fitting
        /// </summary>
        public int FitMode
        {
            /// <summary>
            /// Gets the Fit Mode for curve fitting
            /// </summary>
            get { return _fitMode; }
            /// <summary>
            /// Sets the Fit Mode for curve fitting
            /// </summary>
            set { _fitMode = value; }
        }
		private double _smoothing;
        /// <summary>
        /// Gets or sets the smoothing variable
        /// </summary>
        public double Smoothing
        {
            /// <summary>
            /// Returns the smoothing variable
            /// </summary>
            get { return _smoothing; }
            /// <summary>
            /// Sets the smoothing variable
            /// </summary>
            set { _smoothing = value; }
        }
		private int _order;
        /// <summary>
        /// Gets or sets the order
        /// </summary>
        public int Order
        {
            /// <summary>
            /// Gets the order
            /// </summary>
            get { return _order; }
            /// <summary>
            /// Sets the order
            /// </summary>
            set { _order = value; }
        }
		private bool _autoFit;
        /// <summary>
        /// Gets or sets the auto fit variable
        /// </summary>
        public bool AutoFit
        {
            /// <summary>
            /// Gets the auto fit variable
            /// </summary>
            get { return _autoFit; }
            /// <summary>
            /// Sets the auto fit variable
            /// </summary>
            set { _autoFit = value; }
        }
		private double _tolerance;
        /// <summary>
        /// Gets or sets the tolerance
        /// </summary>
        public double Tolerance
        {
            /// <summary>
            /// Gets the tolerance variable
            /// </summary>
            get { return _tolerance; }
            /// <summary>
            /// Sets the tolerance variable
            /// </summary>
            set { _tolerance = value; }
        }
		private bool _success;
        /// <summary>
        /// Gets or sets the success variable
        /// </summary>
        public bool Success
        {
            /// <summary>
            /// Gets the success variable
            /// </summary>
            get { return _success; }
            /// <summary>
            /// Sets the success variable
            /// </summary>
            set { _success = value; }
        }
		private int _bitsPerMM;
        /// <summary>
        /// Gets or sets the bits per millimeter
        /// </summary>
        public int BitsPerMM
        {
            /// <summary>
            /// Gets the number of Bits Per Millimeter
            /// </summary>
            get { return _bitsPerMM; }
            /// <summary>
            /// Sets the number of Bits Per Millimeter
            /// </summary>
            set { _bitsPerMM = value; }
        }
		private XmlElement _workspaceImageList;
        /// <summary>
        /// Gets or sets the workspace image list
        /// </summary>
        public XmlElement WorkspaceImageList
        {
            /// <summary>
            /// Gets the image list
            /// </summary>
            get { return _workspaceImageList; }
            /// <summary>
            /// Sets the image list
            /// </summary>
            set { _workspaceImageList = value; }
        }
		private string _currentWorkspaceImage;
        /// <summary>
        /// Gets or sets the current workspace image
        /// </summary>
        public string CurrentWorkspaceImage
        {
            /// <summary>
            /// Gets the current workspace image
            /// </summary>
            get { return _currentWorkspaceImage; }
            /// <summary>
            /// Sets the current workspace image
            /// </summary>
            set { _currentWorkspaceImage = value; }
        }
		private string _alignmentTemplateName;
        /// <summary>
        /// Gets or sets the name of the alignment template to use.
        /// </summary>
        public string AlignmentTemplateName
        {
            /// <summary>
            /// Gets the name of the alignment template to use.
            /// </summary>
            get { return _alignmentTemplateName; }
            /// <summary>
            /// Sets the name of the alignment template to use.
            /// </summary>
            set { _alignmentTemplateName = value; }
        }
		private double _cameraRotation;
        /// <summary>
        /// Gets or sets the camera rotation
        /// </summary>
        public double CameraRotation
        {
            /// <summary>
            /// Gets the camera rotation
            /// </summary>
            get { return _cameraRotation; }
            /// <summary>
            /// Sets the camera rotation
            /// </summary>
            set { _cameraRotation = value; }
        }
		private double _galvoToPixelScale;
        /// <summary>
        /// Gets or sets the Galvo to Pixel scale factor.
        /// </summary>
        public double GalvoToPixelScale
        {
            /// <summary>
            /// Gets the Galvo to Pixel scale factor.
            /// </summary>
            get { return _galvoToPixelScale; }
            /// <summary>
            /// Sets the Galvo to pixel scale factor.
            /// </summary>
            set { _galvoToPixelScale = value; }
        }
		private double _configGalvoToPixelScale;
        /// <summary>
        /// Gets or sets the configureation's Galvo to Pixel scale factor.
        /// </summary>
        public double ConfigGalvoToPixelScale
        {
            /// <summary>
            /// Gets the configureation's Galvo to Pixel scale factor.
            /// </summary>
            get { return _configGalvoToPixelScale; }
            /// <summary>
            /// Sets the configureation's Galvo to Pixel scale factor.
            /// </summary>
            set { _configGalvoToPixelScale = value; }
        }
		private int _correctionLicenseCount;
        /// <summary>
        /// Gets or sets the correction license count
        /// </summary>
        public int CorrectionLicenseCount
        {
            /// <summary>
            /// Gets the correction license count
            /// </summary>
            get { return _correctionLicenseCount; }
            /// <summary>
            /// Sets the correction license count
            /// </summary>
            set { _correctionLicenseCount = value; }
        }

		/// <summary>
        /// Initializes the Message with its message id
        /// </summary>
        public CalibrationInformationReplyMsg() : base(UIMessageIDs.CALIBRATION_INFORMATION_REPLY_MSG_ID)
		{
			// This class derives from Message rather than MessageWithLocalization, unlike the two
			// calibrate messages. The constructor registers each element and keeps the value
			// returned for it.
			_calibrationNameList = AddMessageElement("CalibrationNameList", _calibrationNameList);
			_currentCalibrationName = AddMessageElement("CurrentCalibrationName", _currentCalibrationName);
			// The name list, plate list, correction file list and workspace image list are all
			// XmlElements. They travel as structured XML, and the entries inside them are not
			// checked here.
			_calibrationPlateList = AddMessageElement("CalibrationPlateList", _calibrationPlateList);
			_correctionFileList = AddMessageElement("CorrectionFileList", _correctionFileList);
			_currentCorrectionFile = AddMessageElement("CurrentCorrectionFile", _currentCorrectionFile);
			_calibrationTemplateName = AddMessageElement("CalibrationTemplateName", _calibrationTemplateName);
			_correctionTemplateName = AddMessageElement("CorrectionTemplateName", _correctionTemplateName);
			_flipHorizontal = AddMessageElement("FlipHorizontal", _flipHorizontal);
			_flipVertical = AddMessageElement("FlipVertical", _flipVertical);
			_currentCalibrationPlate = AddMessageElement("CurrentCalibrationPlate", _currentCalibrationPlate);
			_workspaceRotation = AddMessageElement("WorkspaceRotation", _workspaceRotation);
			_fitMode = AddMessageElement("FitMode", _fitMode);
			_smoothing = AddMessageElement("Smoothing", _smoothing);
			_order = AddMessageElement("Order", _order);
			_autoFit = AddMessageElement("AutoFit", _autoFit);
			_tolerance = AddMessageElement("Tolerance", _tolerance);
			_success = AddMessageElement("Success", _success);
			// BitsPerMM is an int, so it can carry only whole bits per millimetre.
			_bitsPerMM = AddMessageElement("BitsPerMM", _bitsPerMM);
			_workspaceImageList = AddMessageElement("WorkspaceImageList", _workspaceImageList);
			_currentWorkspaceImage = AddMessageElement("CurrentWorkspaceImage", _currentWorkspaceImage);
			_alignmentTemplateName = AddMessageElement("AlignmentTemplateName", _alignmentTemplateName);
			_cameraRotation = AddMessageElement("CameraRotation", _cameraRotation);
			_galvoToPixelScale = AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
			// ConfigGalvoToPixelScale is a separate element from GalvoToPixelScale, so the two
			// values travel independently. The names differ only by the "Config" prefix, which
			// must be kept exactly.
			_configGalvoToPixelScale = AddMessageElement("ConfigGalvoToPixelScale", _configGalvoToPixelScale);
			// CorrectionLicenseCount is an int element. It is the last one registered, and its
			// position is the same in Pack and Unpack.
			_correctionLicenseCount = AddMessageElement("CorrectionLicenseCount", _correctionLicenseCount);
		}

		/// <summary>
        /// Pack all message values into message string
        /// </summary>
        public override byte[] Pack()
        {
			// Pack sends every field's current value under the same names the constructor
			// registered. An element missing from this list would not carry its updated value.
			AddMessageElement("CalibrationNameList", _calibrationNameList);
        	AddMessageElement("CurrentCalibrationName", _currentCalibrationName);
        	AddMessageElement("CalibrationPlateList", _calibrationPlateList);
        	AddMessageElement("CorrectionFileList", _correctionFileList);
        	AddMessageElement("CurrentCorrectionFile", _currentCorrectionFile);
        	AddMessageElement("CalibrationTemplateName", _calibrationTemplateName);
        	AddMessageElement("CorrectionTemplateName", _correctionTemplateName);
        	AddMessageElement("FlipHorizontal", _flipHorizontal);
        	AddMessageElement("FlipVertical", _flipVertical);
        	AddMessageElement("CurrentCalibrationPlate", _currentCalibrationPlate);
        	AddMessageElement("WorkspaceRotation", _workspaceRotation);
        	AddMessageElement("FitMode", _fitMode);
        	AddMessageElement("Smoothing", _smoothing);
        	AddMessageElement("Order", _order);
        	AddMessageElement("AutoFit", _autoFit);
        	AddMessageElement("Tolerance", _tolerance);
        	AddMessageElement("Success", _success);
        	AddMessageElement("BitsPerMM", _bitsPerMM);
        	AddMessageElement("WorkspaceImageList", _workspaceImageList);
        	AddMessageElement("CurrentWorkspaceImage", _currentWorkspaceImage);
        	AddMessageElement("AlignmentTemplateName", _alignmentTemplateName);
        	AddMessageElement("CameraRotation", _cameraRotation);
        	AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
        	AddMessageElement("ConfigGalvoToPixelScale", _configGalvoToPixelScale);
        	AddMessageElement("CorrectionLicenseCount", _correctionLicenseCount);
        	    // EndMessageBuildup returns the packed bytes and must follow the last
        	    // AddMessageElement call.
        	    return EndMessageBuildup();
        }
        /// <summary>
        /// Unpack data string and extract all message values
        /// </summary>
        /// <param name="data">String to unpack</param>
        /// <param name="attachment">Binary attachment to PARC message</param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // StartMessageBreakdown must load the received data and attachment before the reads
            // below.
            StartMessageBreakdown(data, attachment);

			// Each read fills its backing field through ref with the type that was packed:
			// XmlElement for the lists, string for names, int for FitMode, Order, BitsPerMM and
			// CorrectionLicenseCount, double for the rotations and scales, and bool for the flags.
			GetMessageElement("CalibrationNameList", ref _calibrationNameList);
        	GetMessageElement("CurrentCalibrationName", ref _currentCalibrationName);
        	GetMessageElement("CalibrationPlateList", ref _calibrationPlateList);
        	GetMessageElement("CorrectionFileList", ref _correctionFileList);
        	GetMessageElement("CurrentCorrectionFile", ref _currentCorrectionFile);
        	GetMessageElement("CalibrationTemplateName", ref _calibrationTemplateName);
        	GetMessageElement("CorrectionTemplateName", ref _correctionTemplateName);
        	GetMessageElement("FlipHorizontal", ref _flipHorizontal);
        	GetMessageElement("FlipVertical", ref _flipVertical);
        	GetMessageElement("CurrentCalibrationPlate", ref _currentCalibrationPlate);
        	GetMessageElement("WorkspaceRotation", ref _workspaceRotation);
        	GetMessageElement("FitMode", ref _fitMode);
        	GetMessageElement("Smoothing", ref _smoothing);
        	GetMessageElement("Order", ref _order);
        	GetMessageElement("AutoFit", ref _autoFit);
        	GetMessageElement("Tolerance", ref _tolerance);
        	GetMessageElement("Success", ref _success);
        	GetMessageElement("BitsPerMM", ref _bitsPerMM);
        	GetMessageElement("WorkspaceImageList", ref _workspaceImageList);
        	GetMessageElement("CurrentWorkspaceImage", ref _currentWorkspaceImage);
        	GetMessageElement("AlignmentTemplateName", ref _alignmentTemplateName);
        	GetMessageElement("CameraRotation", ref _cameraRotation);
        	GetMessageElement("GalvoToPixelScale", ref _galvoToPixelScale);
        	GetMessageElement("ConfigGalvoToPixelScale", ref _configGalvoToPixelScale);
        	// The license count is read last, matching its position in Pack.
        	GetMessageElement("CorrectionLicenseCount", ref _correctionLicenseCount);
        }
	}
}
