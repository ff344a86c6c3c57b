namespace UICommon
{
    /// <summary>
    /// A load job request that also names the new job the engine creates for a single image taken
    /// at the centre of a bounding box given in the modifications.
    /// </summary>
    public class LoadGetImageRequestMsg : LoadJobRequestMsg
    {
        // Member variables
        private string _newJobName;

        // Public access definition of member variables.
        public string NewJobName { get { return _newJobName; } set { _newJobName = value; } }

        // Constructor
        public LoadGetImageRequestMsg() : base(UIMessageIDs.LOAD_GET_IMAGE_REQUEST_MSG_ID)
        {
            _newJobName = AddMessageElement("NewJobName", _newJobName);
        }

        // Adds the new job name to the load job elements, then packs them.
        public override byte[] Pack()
        {
            AddMessageElement("NewJobName", _newJobName);
            return base.Pack();
        }

        // Unpacks the load job elements, then the new job name.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            base.Unpack(ref data, ref attachment);
            GetMessageElement("NewJobName", ref _newJobName);
        }
    }

    /// <summary>
    /// Reply to a load-get-image request: the load job reply plus the name of the new job.
    /// </summary>
    public class LoadGetImageReplyMsg : LoadJobReplyMsg
    {
        // Member variables
        private string _newJobName;

        // Public access definition of member variables.
        public string NewJobName { get { return _newJobName; } set { _newJobName = value; } }

        // Constructor
        public LoadGetImageReplyMsg() : base(UIMessageIDs.LOAD_GET_IMAGE_REPLY_MSG_ID)
        {
            _newJobName = AddMessageElement("NewJobName", _newJobName);
        }

        // Adds the new job name to the load job reply elements, then packs them.
        public override byte[] Pack()
        {
            AddMessageElement("NewJobName", _newJobName);
            return base.Pack();
        }

        // Unpacks the load job reply elements, then the new job name.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            base.Unpack(ref data, ref attachment);
            GetMessageElement("NewJobName", ref _newJobName);
        }
    }
}
