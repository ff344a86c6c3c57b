namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// UI TO ROBOT COMMAND. This class describes a UI request to the RO for the details of a particular calibration plate
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class CalibrationPlateDescriptionRequestMsg : MessageWithLocalization
    {
        /// <summary>
        /// Only the plate name is sent. The reply echoes it back in CalibrationPlateName.
        /// </summary>
        private string _calibrationPlateName;
        public string CalibrationPlateName
        {
            get { return _calibrationPlateName; }
            set { _calibrationPlateName = value; }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public CalibrationPlateDescriptionRequestMsg()
            :
        base(UIMessageIDs.CALIBRATION_PLATE_REQUEST_MSG_ID)
        {
            // The plate name is registered at construction under the element name Pack and Unpack
            // use.
            _calibrationPlateName = AddMessageElement("CalibrationPlateName", _calibrationPlateName);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // The name is re-added just before finishing, so a value set after construction is
            // sent.
            AddMessageElement("CalibrationPlateName", _calibrationPlateName);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown must begin before the plate name is read from the received data.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("CalibrationPlateName", ref _calibrationPlateName);
        }
    }
}
