using System;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// Class derived from MessageWithLocalization
    /// </summary>
	public class CalibrateSystemReplyMsg : MessageWithLocalization
	{
		/// <summary>
		/// The backing fields are what Pack sends and Unpack fills. The properties only read and
		/// write these fields and add no checks or conversions.
		/// </summary>
		private string _summary;
        /// <summary>
        /// Gets or sets the summary
        /// </summary>
        public string Summary
        {
            /// <summary>
            /// Gets the summary
            /// </summary>
            get { return _summary; }
            /// <summary>
            /// Sets the summary
            /// </summary>
            set { _summary = value; }
        }
		private string _notes;
        /// <summary>
        /// Gets or sets the notes
        /// </summary>
        public string Notes
        {
            /// <summary>
            /// Gets the notes
            /// </summary>
            get { return _notes; }
            /// <summary>
            /// Sets the notes
            /// </summary>
            set { _notes = value; }
        }
		private bool _success;
        /// <summary>
        /// Gets or sets the success
        /// </summary>
        public bool Success
        {
            /// <summary>
            /// Gets the success
            /// </summary>
            get { return _success; }
            /// <summary>
            /// Sets the success
            /// </summary>
            set { _success = value; }
        }
		private double _galvoToPixelScale;
        /// <summary>
        /// Gets or sets the galvo to pixel scaling factor
        /// </summary>
        public double GalvoToPixelScale
        {
            /// <summary>
            /// Gets the galvo to pixel scaling factor
            /// </summary>
            get { return _galvoToPixelScale; }
            /// <summary>
            /// Sets the galvo to pixel scaling factor
            /// </summary>
            set { _galvoToPixelScale = value; }
        }
		private double _scalingFactorX;
        /// <summary>
        /// Gets or sets the x scaling factor
        /// </summary>
        public double ScalingFactorX
        {
            /// <summary>
            /// Gets the x scaling factor
            /// </summary>
            get { return _scalingFactorX; }
            /// <summary>
            /// Sets the x scaling factor
            /// </summary>
            set { _scalingFactorX = value; }
        }
		private double _scalingFactorY;
        /// <summary>
        /// Gets or sets the y scaling factor
        /// </summary>
        public double ScalingFactorY
        {
            /// <summary>
            /// Gets the y scaling factor
            /// </summary>
            get { return _scalingFactorY; }
            /// <summary>
            /// Sets the y scaling factor
            /// </summary>
            set { _scalingFactorY = value; }
        }
		private double _manualOffsetX;
        /// <summary>
        /// Gets or sets the x offset factor
        /// </summary>
        public double ManualOffsetX
        {
            /// <summary>
            /// Gets the x offset factor
            /// </summary>
            get { return _manualOffsetX; }
            /// <summary>
            /// Sets the x offset factor
            /// </summary>
            set { _manualOffsetX = value; }
        }
		private double _manualOffsetY;
        /// <summary>
        /// Gets or sets the y offset factor
        /// </summary>
        public double ManualOffsetY
        {
            /// <summary>
            /// Gets the y offset factor
            /// </summary>
            get { return _manualOffsetY; }
            /// <summary>
            /// Sets the y offset factor
            /// </summary>
            set { _manualOffsetY = value; }
        }
		private string _calibrationPlateName;
        /// <summary>
        /// Gets or sets the plate name
        /// </summary>
        public string CalibrationPlateName
        {
            /// <summary>
            /// Gets the plate name
            /// </summary>
            get { return _calibrationPlateName; }
            /// <summary>
            /// Sets the plate name
            /// </summary>
            set { _calibrationPlateName = value; }
        }
		private string _calibrationName;
        /// <summary>
        /// Gets or sets the calibration name
        /// </summary>
        public string CalibrationName
        {
            /// <summary>
            /// Gets the calibration name
            /// </summary>
            get { return _calibrationName; }
            /// <summary>
            /// Sets the calibration name
            /// </summary>
            set { _calibrationName = value; }
        }
		private string _correctionFileName;
        /// <summary>
        /// Gets or sets the correction file name
        /// </summary>
        public string CorrectionFileName
        {
            /// <summary>
            /// Gets the correction file name
            /// </summary>
            get { return _correctionFileName; }
            /// <summary>
            /// Sets the correction file name
            /// </summary>
            set { _correctionFileName = value; }
        }
		private string _newCorrectionFileName;
        /// <summary>
        /// Gets or sets the new correction file name
        /// </summary>
        public string NewCorrectionFileName
        {
            /// <summary>
            /// Gets the new correction file name
            /// </summary>
            get { return _newCorrectionFileName; }
            /// <summary>
            /// Sets the new correction file name
            /// </summary>
            set { _newCorrectionFileName = value; }
        }
		private string _newCalibrationName;
        /// <summary>
        /// Gets or sets the new calibration name.
        /// </summary>
        public string NewCalibrationName
        {
            /// <summary>
            /// Gets the new calibration name
            /// </summary>
            get { return _newCalibrationName; }
            /// <summary>
            /// Sets the new calibration name
            /// </summary>
            set { _newCalibrationName = value; }
        }
		private double _lastCoordsX;
        /// <summary>
        /// Gets or sets the x coordinate for the last cross
        /// </summary>
        public double LastCoordsX
        {
            /// <summary>
            /// Gets the x coordinates for the last cross
            /// </summary>
            get { return _lastCoordsX; }
            /// <summary>
            /// Sets the x coordinates for the last cross
            /// </summary>
            set { _lastCoordsX = value; }
        }
		private double _lastCoordsY;
        /// <summary>
        /// Gets or sets the y coordinate for the last cross
        /// </summary>
        public double LastCoordsY
        {
            /// <summary>
            /// Gets the Y coordinates for the last cross
            /// </summary>
            get { return _lastCoordsY; }
            /// <summary>
            /// Sets the Y coordinates for the last cross
            /// </summary>
            set { _lastCoordsY = value; }
        }
		private string _workspaceImage;
        /// <summary>
        /// Unlike its neighbours, this property carries no summary. It is a plain pass-through to
        /// _workspaceImage, which is packed and unpacked under "WorkspaceImage".
        /// </summary>
        public string WorkspaceImage
        {
			get { return _workspaceImage; }
			set { _workspaceImage = value; }
		}
		private XmlElement _statistics;
        /// <summary>
        /// Gets or sets the statistics
        /// </summary>
        public XmlElement Statistics
        {
            /// <summary>
            /// Gets the statistics
            /// </summary>
            get { return _statistics; }
            /// <summary>
            /// Sets the statistics
            /// </summary>
            set { _statistics = value; }
        }

		/// <summary>
		/// Basic message object
		/// </summary>
		public CalibrateSystemReplyMsg()
			: base(UIMessageIDs.CALIBRATE_SYSTEM_REPLY_MSG_ID)
		{
			// The constructor registers every element under its wire name before any value is set.
			// The returned value is stored back into the field, so after construction each field
			// holds whatever AddMessageElement hands back for its type rather than the C# default.
			_summary = AddMessageElement("Summary", _summary);
			// The element names here must be spelled exactly as in Pack and Unpack. Send and
			// receive match values only by these strings, so a renamed element on one side stops
			// that value from arriving.
			_notes = AddMessageElement("Notes", _notes);
			// Success is registered as a bool element. Its type must stay the same in all three
			// places, because Unpack reads it back through the bool form of GetMessageElement.
			_success = AddMessageElement("Success", _success);
			// The double elements from here on are registered in the same order as in Pack and
			// Unpack. Keeping that order makes it easy to check the three lists against one
			// another.
			_galvoToPixelScale = AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
			_scalingFactorX = AddMessageElement("ScalingFactorX", _scalingFactorX);
			_scalingFactorY = AddMessageElement("ScalingFactorY", _scalingFactorY);
			_manualOffsetX = AddMessageElement("ManualOffsetX", _manualOffsetX);
			_manualOffsetY = AddMessageElement("ManualOffsetY", _manualOffsetY);
			_calibrationPlateName = AddMessageElement("CalibrationPlateName", _calibrationPlateName);
			_calibrationName = AddMessageElement("CalibrationName", _calibrationName);
			_correctionFileName = AddMessageElement("CorrectionFileName", _correctionFileName);
			_newCorrectionFileName = AddMessageElement("NewCorrectionFileName", _newCorrectionFileName);
			_newCalibrationName = AddMessageElement("NewCalibrationName", _newCalibrationName);
			_lastCoordsX = AddMessageElement("LastCoordsX", _lastCoordsX);
			_lastCoordsY = AddMessageElement("LastCoordsY", _lastCoordsY);
			// WorkspaceImage has no XML summary, unlike the other properties. It is still carried
			// like any other string element, under the name "WorkspaceImage".
			_workspaceImage = AddMessageElement("WorkspaceImage", _workspaceImage);
			// Statistics is an XmlElement, so it travels as a structured child rather than a
			// scalar text value. It is read back whole in Unpack.
			_statistics = AddMessageElement("Statistics", _statistics);
		}

        /// <summary>
        /// Pack all message values into message string 
        /// </summary>
        public override byte[] Pack()
        {
            // Pack sends each element again with the field's current value, so anything changed
            // through the properties after construction is picked up here. A field left out of
            // this list would not carry its current value.
            AddMessageElement("Summary", _summary);
            AddMessageElement("Notes", _notes);
            AddMessageElement("Success", _success);
            AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
            AddMessageElement("ScalingFactorX", _scalingFactorX);
            AddMessageElement("ScalingFactorY", _scalingFactorY);
            AddMessageElement("ManualOffsetX", _manualOffsetX);
            AddMessageElement("ManualOffsetY", _manualOffsetY);
            AddMessageElement("CalibrationPlateName", _calibrationPlateName);
            AddMessageElement("CalibrationName", _calibrationName);
            AddMessageElement("CorrectionFileName", _correctionFileName);
            AddMessageElement("NewCorrectionFileName", _newCorrectionFileName);
            AddMessageElement("NewCalibrationName", _newCalibrationName);
            AddMessageElement("LastCoordsX", _lastCoordsX);
            AddMessageElement("LastCoordsY", _lastCoordsY);
            AddMessageElement("WorkspaceImage", _workspaceImage);
            AddMessageElement("Statistics", _statistics);

            // EndMessageBuildup closes the build and returns the bytes to send. It has to come
            // after every AddMessageElement call, or the later values would be left out of the
            // result.
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack data string and extract all message values
        /// </summary>
        /// <param name="data">String to unpack</param>
        /// <param name="attachment">Binary attachment to PARC message</param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // StartMessageBreakdown must run before any GetMessageElement call. It loads the
            // received data and attachment that the reads below draw from.
            StartMessageBreakdown(data, attachment);

            // Each read writes straight into its backing field through ref, so the properties show
            // the received values without further copying. The names and types must match those
            // used in Pack on the sending side.
            GetMessageElement("Summary", ref _summary);
            GetMessageElement("Notes", ref _notes);
            GetMessageElement("Success", ref _success);
            GetMessageElement("GalvoToPixelScale", ref _galvoToPixelScale);
            GetMessageElement("ScalingFactorX", ref _scalingFactorX);
            GetMessageElement("ScalingFactorY", ref _scalingFactorY);
            GetMessageElement("ManualOffsetX", ref _manualOffsetX);
            GetMessageElement("ManualOffsetY", ref _manualOffsetY);
            GetMessageElement("CalibrationPlateName", ref _calibrationPlateName);
            GetMessageElement("CalibrationName", ref _calibrationName);
            GetMessageElement("CorrectionFileName", ref _correctionFileName);
            GetMessageElement("NewCorrectionFileName", ref _newCorrectionFileName);
            GetMessageElement("NewCalibrationName", ref _newCalibrationName);
            GetMessageElement("LastCoordsX", ref _lastCoordsX);
            GetMessageElement("LastCoordsY", ref _lastCoordsY);
            GetMessageElement("WorkspaceImage", ref _workspaceImage);
            // Statistics is read last, as an XmlElement, into the same field that Pack sends from.
            GetMessageElement("Statistics", ref _statistics);
        }
	}
}
