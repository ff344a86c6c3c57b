using System.Runtime.InteropServices;

namespace MelsaNo
{
    /// <summary>
    /// Send all available status informations
    /// </summary>
    public delegate void ReceiveEvent(int retVal);

    /// <summary>
    /// Reserved. Currently not used.
    /// </summary>
    public struct SLAnswer
    {
        /// <summary>
        /// Reserved. Currently not used.
        /// </summary>
        public int cmd;

        /// <summary>
        /// Reserved. Currently not used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16 * 4)]
        public byte[] answer;

    };
}
