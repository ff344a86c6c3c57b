using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace UICommon
{
    /// <summary>
    /// Class derived from MessageWithLocalization
    /// </summary>
	public class CalibrateSystemRequestMsg : MessageWithLocalization
	{
		/// <summary>
		/// These backing fields are the only state this message carries. The properties are plain
		/// pass-throughs, so values are sent exactly as they were set, with no range checks.
		/// </summary>
		private bool _runCalibration;
		/// <summary>
        /// Gets or sets if the run calibration checkbox is selected
        /// </summary>
        public bool RunCalibration
        {
            /// <summary>
            /// Gets the bool when referencing the run calibration checkbox
            /// </summary>
            get { return _runCalibration; }
            /// <summary>
            /// Sets the bool when referencing the run calibration checkbox
            /// </summary>
            set { _runCalibration = value; }
        }
		
		private bool _runCorrexion;
        /// <summary>
        /// Gets or sets if the run correction checkbox is selected
        /// </summary>
        public bool RunCorrexion
        {
            /// <summary>
            /// Gets the bool when referencing the run correction checkbox
            /// </summary>
            get { return _runCorrexion; }
            /// <summary>
            /// Sets the bool when referencing the run correction checkbox
            /// </summary>
            set { _runCorrexion = value; }
        }
		
		private bool _includeGalvoPixelScale;
        /// <summary>
        /// Gets or sets the bool if Include Galvo Pixel Scale is checked
        /// </summary>
        public bool IncludeGalvoPixelScale
        {
            /// <summary>
            /// Gets the bool when referencing Include Galvo Pixel Scale
            /// </summary>
            get { return _includeGalvoPixelScale; }
            /// <summary>
            /// Sets the bool when referencing Include Galvo Pixel Scale
            /// </summary>
            set { _includeGalvoPixelScale = value; }
        }
		
		private bool _includeCalibrationAdjustments;
        /// <summary>
        /// Gets or sets the bool when including Calibration Adjustments
        /// </summary>
        public bool IncludeCalibrationAdjustments
        {
            /// <summary>
            /// Gets the bool when including Calibration Adjustments
            /// </summary>
            get { return _includeCalibrationAdjustments; }
            /// <summary>
            /// Sets the bool when including Calibraiton Adjustments
            /// </summary>
            set { _includeCalibrationAdjustments = value; }
        }
		
		private bool _includeOffsetsRotationAndSkew;
        /// <summary>
        /// Gets or sets the bool when including Offsets, Rotation and Skew
        /// </summary>
        public bool IncludeOffsetsRotationAndSkew
        {
            /// <summary>
            /// Gets the bool when including Offsets, Rotation and Skew
            /// </summary>
            get { return _includeOffsetsRotationAndSkew; }
            /// <summary>
            /// Sets the bool when including Offsets, Rotation and Skew
            /// </summary>
            set { _includeOffsetsRotationAndSkew = value; }
        }
		
		private bool _includeScales;
        /// <summary>
        /// Gets or sets the bool when including scales.
        /// </summary>
        public bool IncludeScales
        {
            /// <summary>
            /// Gets the bool when including scales.
            /// </summary>
            get { return _includeScales; }
            /// <summary>
            /// Sets the bool when including scales.
            /// </summary>
            set { _includeScales = value; }
        }
		
		private bool _saveCalibration;
        /// <summary>
        /// Gets or sets the bool to create a new calibration
        /// </summary>
        public bool SaveCalibration
        {
            /// <summary>
            /// Gets the bool when selected to create a new calibration file.
            /// </summary>
            get { return _saveCalibration; }
            /// <summary>
            /// Sets the bool when selected to create a new calibration file.
            /// </summary>
            set { _saveCalibration = value; }
        }
		
		private bool _updateConfiguration;
        /// <summary>
        /// Gets or sets the bool when update configuration is selected
        /// </summary>
        public bool UpdateConfiguration
        {
            /// <summary>
            /// Gets the bool when updating Configuration
            /// </summary>
            get { return _updateConfiguration; }
            /// <summary>
            /// Sets the bool when updating Configuration
            /// </summary>
            set { _updateConfiguration = value; }
        }
		
		private string _calibrationPlateName;
        /// <summary>
        /// Gets or sets the Calibration Plate name
        /// </summary>
        public string CalibrationPlateName
        {
            /// <summary>
            /// Gets the Calibration Plate Name
            /// </summary>
            get { return _calibrationPlateName; }
            /// <summary>
            /// Sets the Calibration Plate Name
            /// </summary>
            set { _calibrationPlateName = value; }
        }
		
		private XmlElement _job;
        /// <summary>
        /// Gets or sets the Job
        /// </summary>
        public XmlElement Job
        {
            /// <summary>
            /// Gets the Job
            /// </summary>
            get { return _job; }
            /// <summary>
            /// Sets the Job
            /// </summary>
            set { _job = value; }
        }
		
		private double _scalingFactorX;
        /// <summary>
        /// Gets or sets the X scaling factor
        /// </summary>
        public double ScalingFactorX
        {
            /// <summary>
            /// Gets the X scaling factor
            /// </summary>
            get { return _scalingFactorX; }
            /// <summary>
            /// Sets the X scaling factor
            /// </summary>
            set { _scalingFactorX = value; }
        }
		
		private double _scalingFactorY;
        /// <summary>
        /// Gets or sets the Y scaling factor
        /// </summary>
        public double ScalingFactorY
        {
            /// <summary>
            /// Gets the Y scaling factor
            /// </summary>
            get { return _scalingFactorY; }
            /// <summary>
            /// Sets the Y scaling factor
            /// </summary>
            set { _scalingFactorY = value; }
        }
		
		private double _manualOffsetX;
        /// <summary>
        /// Gets or sets the Manual X offset
        /// </summary>
        public double ManualOffsetX
        {
            /// <summary>
            /// Gets the Manual X offset
            /// </summary>
            get { return _manualOffsetX; }
            /// <summary>
            /// Sets the Manual X offset
            /// </summary>
            set { _manualOffsetX = value; }
        }
		
		private double _manualOffsetY;
        /// <summary>
        /// Gets or sets the Manual Y offset
        /// </summary>
        public double ManualOffsetY
        {
            /// <summary>
            /// Gets the Manual Y offset
            /// </summary>
            get { return _manualOffsetY; }
            /// <summary>
            /// Sets the Manual Y offset
            /// </summary>
            set { _manualOffsetY = value; }
        }
		
		private string _correctionFileName;
        /// <summary>
        /// Gets or sets the Correction File Name
        /// </summary>
        public string CorrectionFileName
        {
            /// <summary>
            /// Gets the Correction File Name
            /// </summary>
            get { return _correctionFileName; }
            /// <summary>
            /// Sets the Correction File Name
            /// </summary>
            set { _correctionFileName = value; }
        }
		
		private string _calibrationName;
        /// <summary>
        /// Gets or sets the Calibration File Name
        /// </summary>
        public string CalibrationName
        {
            /// <summary>
            /// Gets the Calibration File Name
            /// </summary>
            get { return _calibrationName; }
            /// <summary>
            /// Sets the Calibration File Name
            /// </summary>
            set { _calibrationName = value; }
        }
		
		/// <summary>
		/// Although the summary describes a fit mode, this is a plain int. No allowed set of values
		/// is enforced here.
		/// </summary>
		private int _fitMode;
        /// <summary>
        /// Gets or sets the Fit Mode
        /// </summary>
        public int FitMode
        {
            /// <summary>
            /// Gets the Fit Mode
            /// </summary>
            get { return _fitMode; }
            /// <summary>
            /// Sets the Fit Mode
            /// </summary>
            set { _fitMode = value; }
        }
		
		private double _smoothing;
        /// <summary>
        /// Gets or sets the Smoothing value
        /// </summary>
        public double Smoothing
        {
            /// <summary>
            /// Gets the Smoothing value
            /// </summary>
            get { return _smoothing; }
            /// <summary>
            /// Sets the Smoothing value
            /// </summary>
            set { _smoothing = value; }
        }
		
		private int _order;
        /// <summary>
        /// Gets or sets the Order
        /// </summary>
        public int Order
        {
            /// <summary>
            /// Gets the Order
            /// </summary>
            get { return _order; }
            /// <summary>
            /// Sets the Order
            /// </summary>
            set { _order = value; }
        }
		
		private bool _autoFit;
        /// <summary>
        /// Gets or sets the AutoFit value
        /// </summary>
        public bool AutoFit
        {
            /// <summary>
            /// Gets the AutoFit value
            /// </summary>
            get { return _autoFit; }
            /// <summary>
            /// Sets the AutoFit value
            /// </summary>
            set { _autoFit = value; }
        }
		
		private double _tolerance;
        /// <summary>
        /// Gets or sets the Tolerance
        /// </summary>
        public double Tolerance
        {
            /// <summary>
            /// Gets the Tolerance
            /// </summary>
            get { return _tolerance; }
            /// <summary>
            /// Sets the Tolerance
            /// </summary>
            set { _tolerance = value; }
        }
		
		private bool _dataFileOnly;
        /// <summary>
        /// Gets or sets the DataFileOnly value
        /// </summary>
        public bool DataFileOnly
        {
            /// <summary>
            /// Gets the DataFileOnly value
            /// </summary>
            get { return _dataFileOnly; }
            /// <summary>
            /// Sets the DataFileOnly value
            /// </summary>
            set { _dataFileOnly = value; }
        }
		
		private string _newCorrectionFileName;
        /// <summary>
        /// Gets or sets the Name of the new correction file to create.
        /// </summary>
        public string NewCorrectionFileName
        {
            /// <summary>
            /// Gets the Name of the new correction file to create.
            /// </summary>
            get { return _newCorrectionFileName; }
            /// <summary>
            /// Sets the Name of the new correction file to create.
            /// </summary>
            set { _newCorrectionFileName = value; }
        }

		private string _newCalibrationName;
        /// <summary>
        /// Gets or sets the Name for the new calibration or correction file.
        /// </summary>
        public string NewCalibrationName
        {
            /// <summary>
            /// Gets the Name for the new calibration or correction file.
            /// </summary>
            get { return _newCalibrationName; }
            /// <summary>
            /// Sets the Name for the new calibration or correction file.
            /// </summary>
            set { _newCalibrationName = value; }
        }
		
		private bool _flipHorizontal;
        /// <summary>
        /// Gets or sets the flip horizontal
        /// </summary>
        public bool FlipHorizontal
        {
            /// <summary>
            /// Gets the flip horizontal
            /// </summary>
            get { return _flipHorizontal; }
            /// <summary>
            /// Sets the flip horizontal
            /// </summary>
            set { _flipHorizontal = value; }
        }

		private bool _flipVertical;
        /// <summary>
        /// Gets or sets the flip vertical value.
        /// </summary>
        public bool FlipVertical
        {
            /// <summary>
            /// Gets the flip vertical value
            /// </summary>
            get { return _flipVertical; }
            /// <summary>
            /// Sets the flip vertical value
            /// </summary>
            set { _flipVertical = value; }
        }
		
		private double _workspaceRotation;
        /// <summary>
        /// Gets or sets the workspace rotation
        /// </summary>
        public double WorkspaceRotation
        {
            /// <summary>
            /// Gets the workspace roation value
            /// </summary>
            get { return _workspaceRotation; }
            /// <summary>
            /// Sets the workspace roation value
            /// </summary>
            set { _workspaceRotation = value; }
        }
		
		private bool _deleteCalibration;
        /// <summary>
        /// Gets or sets if the calibration file should be deleted.
        /// </summary>
        public bool DeleteCalibration
        {
            /// <summary>
            /// Gets the delete calibration file value
            /// </summary>
            get { return _deleteCalibration; }
            /// <summary>
            /// Sets the delete calibration file value
            /// </summary>
            set { _deleteCalibration = value; }
        }
		
		private string _workspaceImageName;
        /// <summary>
        /// Gets or sets the workspace image name
        /// </summary>
        public string WorkspaceImageName
        {
            /// <summary>
            /// Gets the workspace image name
            /// </summary>
            get { return _workspaceImageName; }
            /// <summary>
            /// Sets the workspace image name.
            /// </summary>
            set { _workspaceImageName = value; }
        }
		
		private XmlElement _align;
        /// <summary>
        /// Gets or sets the align element with a VectorElement child with a GalvoPair.
        /// </summary>
        public XmlElement Align
        {
            /// <summary>
            /// Gets the align element with a VectorElement child with a GalvoPair.
            /// </summary>
            get { return _align; }
            /// <summary>
            /// Sets the align element with a VectorElement child with a GalvoPair.
            /// </summary>
            set { _align = value; }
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
        /// Gets or sets the Galvo to Pixel scale factor
        /// </summary>
        public double GalvoToPixelScale
        {
            /// <summary>
            /// Gets the galvo to pixel scale factor
            /// </summary>
            get { return _galvoToPixelScale; }
            /// <summary>
            /// Sets the galvo to pixel scaling factor
            /// </summary>
            set { _galvoToPixelScale = value; }
        }
		
		private bool _updateSettings;
        /// <summary>
        /// Gets or sets if the settings should be updated as long as UpdateConfiguration is enabled.
        /// </summary>
        public bool UpdateSettings
        {
            /// <summary>
            /// Gets if the settings should be updated just needs UpdateConfiguration to be enabled.
            /// </summary>
            get { return _updateSettings; }
            /// <summary>
            /// Sets if the settings should be updated as long as UpdateConfiguration is enabled.
            /// </summary>
            set { _updateSettings = value; }
        }

		private string _selectedChannel;
        /// <summary>
        /// Gets or sets the selected channel value
        /// </summary>
        public string SelectedChannel
        { 
            /// <summary>
            /// Gets the selected channel value
            /// </summary>
            get { return _selectedChannel; }
            /// <summary>
            /// Sets the selected channel value
            /// </summary>
            set { _selectedChannel = value; }
        }

		private bool _invert;
        /// <summary>
        /// Gets or sets the invert value
        /// </summary>
        public bool Invert
        {
            /// <summary>
            /// Gets the invert vaue
            /// </summary>
            get { return _invert; }
            /// <summary>
            /// Sets the invert value
            /// </summary>
            set { _invert = value; }
        }

		/// <summary>
		/// The new calibration factor is held as an int, while the scale factors elsewhere in this
		/// message are doubles.
		/// </summary>
		private int _newCalibrationFactor;
        /// <summary>
        /// Gets or sets the value of the New Calibration factor
        /// </summary>
        public int NewCalibrationFactor
        {
            /// <summary>
            /// Gets the new calibration factor value
            /// </summary>
            get { return _newCalibrationFactor; }
            /// <summary>
            /// Sets the new calibration factor value
            /// </summary>
            set { _newCalibrationFactor = value; }
        }

		private bool _createCorrectionFile;
        /// <summary>
        /// Gets or set the create correction file value
        /// </summary>
        public bool CreateCorrectionFile
        {
            /// <summary>
            /// Gets the create correction file value
            /// </summary>
            get { return _createCorrectionFile; }
            /// <summary>
            /// Sets the create correction file value
            /// </summary>
            set { _createCorrectionFile = value; }
        }

		private bool _normalizeData;
        /// <summary>
        /// Gets or sets the bool when the normalize data is selected.
        /// </summary>
        public bool NormalizeData
        {
            /// <summary>
            /// Gets the bool when the normalize data is selected.
            /// </summary>
            get { return _normalizeData; }
            /// <summary>
            /// Sets the bool when the normalize data is selected.
            /// </summary>
            set { _normalizeData = value; }
        }
		
		/// <summary>
        /// Initializes the Message with its message id
        /// </summary>
        public CalibrateSystemRequestMsg() : base(UIMessageIDs.CALIBRATE_SYSTEM_REQUEST_MSG_ID)
		{
			// The constructor registers all request elements and keeps the value each registration
			// returns. The field order here matches the order in Pack and Unpack, which keeps the
			// three lists easy to compare.
			_runCalibration = AddMessageElement("RunCalibration", _runCalibration);
			// "RunCorrexion" is the wire name, spelled exactly as it stands here. Pack, Unpack and
			// the peer all match on this exact string, so it must not be changed on one side only.
			_runCorrexion = AddMessageElement("RunCorrexion", _runCorrexion);
			_includeGalvoPixelScale = AddMessageElement("IncludeGalvoPixelScale", _includeGalvoPixelScale);
			_includeCalibrationAdjustments = AddMessageElement("IncludeCalibrationAdjustments", _includeCalibrationAdjustments);
			_includeOffsetsRotationAndSkew = AddMessageElement("IncludeOffsetsRotationAndSkew", _includeOffsetsRotationAndSkew);
			_includeScales = AddMessageElement("IncludeScales", _includeScales);
			_saveCalibration = AddMessageElement("SaveCalibration", _saveCalibration);
			_updateConfiguration = AddMessageElement("UpdateConfiguration", _updateConfiguration);
			_calibrationPlateName = AddMessageElement("CalibrationPlateName", _calibrationPlateName);
			// Job is an XmlElement. It travels as a structured element rather than as text and is
			// read back whole.
			_job = AddMessageElement("Job", _job);
			_scalingFactorX = AddMessageElement("ScalingFactorX", _scalingFactorX);
			_scalingFactorY = AddMessageElement("ScalingFactorY", _scalingFactorY);
			_manualOffsetX = AddMessageElement("ManualOffsetX", _manualOffsetX);
			_manualOffsetY = AddMessageElement("ManualOffsetY", _manualOffsetY);
			_correctionFileName = AddMessageElement("CorrectionFileName", _correctionFileName);
			_calibrationName = AddMessageElement("CalibrationName", _calibrationName);
			// FitMode and Order are registered as int elements. Both sides must therefore treat
			// them as integers, and any value outside the int range cannot be sent through them.
			_fitMode = AddMessageElement("FitMode", _fitMode);
			_smoothing = AddMessageElement("Smoothing", _smoothing);
			_order = AddMessageElement("Order", _order);
			_autoFit = AddMessageElement("AutoFit", _autoFit);
			_tolerance = AddMessageElement("Tolerance", _tolerance);
			_dataFileOnly = AddMessageElement("DataFileOnly", _dataFileOnly);
			_newCorrectionFileName = AddMessageElement("NewCorrectionFileName", _newCorrectionFileName);
			_newCalibrationName = AddMessageElement("NewCalibrationName", _newCalibrationName);
			_flipHorizontal = AddMessageElement("FlipHorizontal", _flipHorizontal);
			_flipVertical = AddMessageElement("FlipVertical", _flipVertical);
			_workspaceRotation = AddMessageElement("WorkspaceRotation", _workspaceRotation);
			_deleteCalibration = AddMessageElement("DeleteCalibration", _deleteCalibration);
			_workspaceImageName = AddMessageElement("WorkspaceImageName", _workspaceImageName);
			// Align is an XmlElement. Its property summary describes a VectorElement child holding
			// a GalvoPair, a structure this class neither builds nor checks.
			_align = AddMessageElement("Align", _align);
			_cameraRotation = AddMessageElement("CameraRotation", _cameraRotation);
			_galvoToPixelScale = AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
			// The property summary ties UpdateSettings to UpdateConfiguration. This class sends
			// both flags independently and enforces no link between them.
			_updateSettings = AddMessageElement("UpdateSettings", _updateSettings);
			_selectedChannel = AddMessageElement("SelectedChannel", _selectedChannel);
			_invert = AddMessageElement("Invert", _invert);
			// NewCalibrationFactor is an int here, even though the related scale and offset values
			// in this class are doubles. A fractional factor cannot be carried in this element.
			_newCalibrationFactor = AddMessageElement("NewCalibrationFactor", _newCalibrationFactor);
			_createCorrectionFile = AddMessageElement("CreateCorrectionFile", _createCorrectionFile);
			// NormalizeData is the last element registered. Any new element should be added at the
			// same position in the constructor, Pack and Unpack.
			_normalizeData = AddMessageElement("NormalizeData", _normalizeData);
		}

        /// <summary>
        /// Pack all message values into message string
        /// </summary>
        public override byte[] Pack()
        {
			// Pack re-adds every element with the field's current value, so edits made through the
			// properties after construction are sent. All 38 names must match the constructor and
			// Unpack exactly.
			AddMessageElement("RunCalibration", _runCalibration);
        	AddMessageElement("RunCorrexion", _runCorrexion);
        	AddMessageElement("IncludeGalvoPixelScale", _includeGalvoPixelScale);
        	AddMessageElement("IncludeCalibrationAdjustments", _includeCalibrationAdjustments);
        	AddMessageElement("IncludeOffsetsRotationAndSkew", _includeOffsetsRotationAndSkew);
        	AddMessageElement("IncludeScales", _includeScales);
        	AddMessageElement("SaveCalibration", _saveCalibration);
        	AddMessageElement("UpdateConfiguration", _updateConfiguration);
        	AddMessageElement("CalibrationPlateName", _calibrationPlateName);
        	// Job is passed as an XmlElement, the same reference held by the property. It is
        	// handed over unchanged.
        	AddMessageElement("Job", _job);
        	AddMessageElement("ScalingFactorX", _scalingFactorX);
        	AddMessageElement("ScalingFactorY", _scalingFactorY);
        	AddMessageElement("ManualOffsetX", _manualOffsetX);
        	AddMessageElement("ManualOffsetY", _manualOffsetY);
        	AddMessageElement("CorrectionFileName", _correctionFileName);
        	AddMessageElement("CalibrationName", _calibrationName);
        	AddMessageElement("FitMode", _fitMode);
        	AddMessageElement("Smoothing", _smoothing);
        	AddMessageElement("Order", _order);
        	AddMessageElement("AutoFit", _autoFit);
        	AddMessageElement("Tolerance", _tolerance);
        	AddMessageElement("DataFileOnly", _dataFileOnly);
        	AddMessageElement("NewCorrectionFileName", _newCorrectionFileName);
        	AddMessageElement("NewCalibrationName", _newCalibrationName);
        	AddMessageElement("FlipHorizontal", _flipHorizontal);
        	AddMessageElement("FlipVertical", _flipVertical);
        	AddMessageElement("WorkspaceRotation", _workspaceRotation);
        	AddMessageElement("DeleteCalibration", _deleteCalibration);
        	AddMessageElement("WorkspaceImageName", _workspaceImageName);
        	AddMessageElement("Align", _align);
        	AddMessageElement("CameraRotation", _cameraRotation);
        	AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
        	AddMessageElement("UpdateSettings", _updateSettings);
        	AddMessageElement("SelectedChannel", _selectedChannel);
        	AddMessageElement("Invert", _invert);
        	AddMessageElement("NewCalibrationFactor", _newCalibrationFactor);
        	AddMessageElement("CreateCorrectionFile", _createCorrectionFile);
        	AddMessageElement("NormalizeData", _normalizeData);
        	    
        	    // EndMessageBuildup produces the outgoing bytes and must be the last call. Any
        	    // element added after it would not be part of the returned message.
        	    return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack data string and extract all message values
        /// </summary>
        /// <param name="data">String to unpack</param>
        /// <param name="attachment">Binary attachment of PARC message</param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The received data and attachment must be loaded by StartMessageBreakdown before the
            // reads below. Every GetMessageElement call depends on it.
            StartMessageBreakdown(data, attachment);

			// Each read overwrites its backing field through ref. The type used here must be the
			// one Pack sent for the same name, for example bool for RunCalibration and int for
			// FitMode.
			GetMessageElement("RunCalibration", ref _runCalibration);
        	// The name "RunCorrexion" must match Pack and the constructor character for character.
        	GetMessageElement("RunCorrexion", ref _runCorrexion);
        	GetMessageElement("IncludeGalvoPixelScale", ref _includeGalvoPixelScale);
        	GetMessageElement("IncludeCalibrationAdjustments", ref _includeCalibrationAdjustments);
        	GetMessageElement("IncludeOffsetsRotationAndSkew", ref _includeOffsetsRotationAndSkew);
        	GetMessageElement("IncludeScales", ref _includeScales);
        	GetMessageElement("SaveCalibration", ref _saveCalibration);
        	GetMessageElement("UpdateConfiguration", ref _updateConfiguration);
        	GetMessageElement("CalibrationPlateName", ref _calibrationPlateName);
        	GetMessageElement("Job", ref _job);
        	GetMessageElement("ScalingFactorX", ref _scalingFactorX);
        	GetMessageElement("ScalingFactorY", ref _scalingFactorY);
        	GetMessageElement("ManualOffsetX", ref _manualOffsetX);
        	GetMessageElement("ManualOffsetY", ref _manualOffsetY);
        	GetMessageElement("CorrectionFileName", ref _correctionFileName);
        	GetMessageElement("CalibrationName", ref _calibrationName);
        	GetMessageElement("FitMode", ref _fitMode);
        	GetMessageElement("Smoothing", ref _smoothing);
        	GetMessageElement("Order", ref _order);
        	GetMessageElement("AutoFit", ref _autoFit);
        	GetMessageElement("Tolerance", ref _tolerance);
        	GetMessageElement("DataFileOnly", ref _dataFileOnly);
        	GetMessageElement("NewCorrectionFileName", ref _newCorrectionFileName);
        	GetMessageElement("NewCalibrationName", ref _newCalibrationName);
        	GetMessageElement("FlipHorizontal", ref _flipHorizontal);
        	GetMessageElement("FlipVertical", ref _flipVertical);
        	GetMessageElement("WorkspaceRotation", ref _workspaceRotation);
        	GetMessageElement("DeleteCalibration", ref _deleteCalibration);
        	GetMessageElement("WorkspaceImageName", ref _workspaceImageName);
        	// Align is read back into an XmlElement, the same type Pack sends it as.
        	GetMessageElement("Align", ref _align);
        	GetMessageElement("CameraRotation", ref _cameraRotation);
        	GetMessageElement("GalvoToPixelScale", ref _galvoToPixelScale);
        	GetMessageElement("UpdateSettings", ref _updateSettings);
        	GetMessageElement("SelectedChannel", ref _selectedChannel);
        	GetMessageElement("Invert", ref _invert);
        	GetMessageElement("NewCalibrationFactor", ref _newCalibrationFactor);
        	GetMessageElement("CreateCorrectionFile", ref _createCorrectionFile);
        	// The last read is NormalizeData. Its position in this list matches its position in
        	// Pack.
        	GetMessageElement("NormalizeData", ref _normalizeData);
        }
	}
}
