using System.Xml;


namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// ROBOT TO UI COMMAND. This class describes a RO reply to a request from the UI for the description of a particular calibration plate
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class CalibrationPlateDescriptionReplyMsg : MessageWithLocalization
    {
        /// <summary>
        /// This message derives from MessageWithLocalization, unlike the plain job messages, but
        /// packs its elements the same way.
        /// </summary>
        private string _calibrationPlateName;
        public string CalibrationPlateName
        {
            get { return _calibrationPlateName; }
            set { _calibrationPlateName = value; }
        }

        private bool _valid;
        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        private XmlElement _calibrationPlate;
        public XmlElement CalibrationPlate
        {
            get { return _calibrationPlate; }
            set { _calibrationPlate = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CalibrationPlateDescriptionReplyMsg()
            :
        base(UIMessageIDs.CALIBRATION_PLATE_REPLY_MSG_ID)
        {
            // The plate name, validity flag and plate description are registered in this order,
            // matching Pack and Unpack.
            _calibrationPlateName = AddMessageElement("CalibrationPlateName", _calibrationPlateName);
            _valid = AddMessageElement("Valid", _valid);
            _calibrationPlate = AddMessageElement("CalibrationPlate", _calibrationPlate);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // The plate description travels as an XML element alongside its name and Valid flag.
            AddMessageElement("CalibrationPlateName", _calibrationPlateName);
            AddMessageElement("Valid", _valid);
            AddMessageElement("CalibrationPlate", _calibrationPlate);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown starts first. Each field is then read by the same element name used in
            // Pack.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("CalibrationPlateName", ref _calibrationPlateName);
            GetMessageElement("Valid", ref _valid);
            GetMessageElement("CalibrationPlate", ref _calibrationPlate);
        }
    }
}
