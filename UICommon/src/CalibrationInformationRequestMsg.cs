namespace UICommon
{
    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// UI RO COMMAND. The UI requests all calibration data which match certain metadata from the RO.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class CalibrationInformationRequestMsg : Message
    {
        /// <summary>
        /// Extension is the only field sent, and it is what the request's calibration data is
        /// matched on.
        /// </summary>
        private string _extension;
        public string Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public CalibrationInformationRequestMsg()
            :
        base(UIMessageIDs.CALIBRATION_INFORMATION_REQUEST_MSG_ID)
        {
            // The extension is registered at construction under "Extension", the same name Pack
            // and Unpack use.
            _extension = AddMessageElement("Extension", _extension);
        }

        /// <summary>
        /// Pack the message for transmitting.
        /// </summary>
        /// <returns></returns>
        public override byte[] Pack()
        {
            // The current extension is added just before finishing, so a value set after
            // construction is included.
            AddMessageElement("Extension", _extension);
            return EndMessageBuildup();
        }

        /// <summary>
        /// Unpack a message that was received.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="attachment"></param>
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown must begin before the extension element can be read back.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("Extension", ref _extension);
        }
    }
}
