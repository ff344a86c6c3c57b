namespace UICommon
{
    /// <summary>
    /// Message that carries only its ID; no elements are added in the constructor, Pack or Unpack.
    /// </summary>
    public class ShutdownMsg : Message
    {
        public ShutdownMsg() : base(UIMessageIDs.SHUTDOWN_MSG_ID)
        {
            // No elements to add
        }

        public override byte[] Pack()
        {
            // no data to pack in shutdown message
 
            return EndMessageBuildup();
        }

        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // The breakdown is still started so that decoding follows the same sequence as every
            // other message.
            StartMessageBreakdown(data, attachment);

            // no data to unpack
        }
    }
}
