/*
 * Defines the request and reply messages for a hardware configuration exchange. The request
 * carries one configuration name. The reply carries sixteen values, including scale factors,
 * camera and scanhead XML, version text and mode flags. Each constructor registers every field
 * under a key. Pack re-adds the current values under the same keys and returns the bytes from
 * EndMessageBuildup. Unpack loads incoming data with StartMessageBreakdown and then reads each key
 * back into its field by reference, so a key must be spelled identically in all three places.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace UICommon
{
    /// <summary>
    /// HardwareConfigurationRequestMsg message class.
    /// </summary>
    public class HardwareConfigurationRequestMsg : Message
    {
        // Member variables
        private string _newConfigName;

        // Public access definition of member variables.
        public string NewConfigName { get { return _newConfigName; } set { _newConfigName = value; } }

        // Constructor
        public HardwareConfigurationRequestMsg() : base(UIMessageIDs.HARDWARE_CONFIGURATION_REQUEST_MSG_ID)
        {
            // The value AddMessageElement hands back is stored into the field, so the field holds
            // whatever the base returns for the freshly constructed, unset value.
            _newConfigName = AddMessageElement("NewConfigName", _newConfigName);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // Sends whatever NewConfigName holds at call time, so set the property before calling
            // Pack.
            AddMessageElement("NewConfigName", _newConfigName);
            // EndMessageBuildup produces the returned byte array only after every element has been
            // added.
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // This must run first, because it takes in the received text and attachment that the
            // GetMessageElement lookups below read from.
            StartMessageBreakdown(data, attachment);
            // The field is passed by ref so it can be filled with the value found under the same
            // key Pack wrote.
            GetMessageElement("NewConfigName", ref _newConfigName);
        }
    }
    
    /// <summary>
    /// HardwareConfigurationReplyMsg message class.
    /// </summary>
    public class HardwareConfigurationReplyMsg : Message
    {
        // Member variables
        private string _configurationName;          // Hardware configuration name
        private int _bitsPerMM;                   // BitsPerMM
        private int _workspaceSize;                 // Workspace size
        /// <summary>
        /// Camera and Scanhead travel as XML elements through the XmlElement form of the element
        /// calls; their inner structure is not interpreted by this class.
        /// </summary>
        private XmlElement _camera;	                // Camera
        private XmlElement _scanhead;               // Scanhead
        private double _galvoToPixelScale;          // Galvo to pixel scale
        private string _version;                    // Version
        private bool _usingSnapshotData;            // Using snapshot data
        private bool _success;                      // Success
        private string _notes;                      // Notes

        /// <summary>
        /// The flags and default correction name below are carried like the commented fields above,
        /// each under a key equal to its property name.
        /// </summary>
        private bool _calSheetMode;
        private bool _sideCameraMode;
        private bool _markingEnabled;
        private string _correctionNameDefault;
        private bool _superUser;
        private bool _demo;

        // Public access definition of member variables.
        public string ConfigurationName { get { return _configurationName; } set { _configurationName = value; } }
        public int BitsPerMM { get { return _bitsPerMM; } set { _bitsPerMM = value; } }
        public int WorkspaceSize { get { return _workspaceSize; } set { _workspaceSize = value; } }
        public XmlElement Camera { get { return _camera; } set { _camera = value; } }
        public XmlElement Scanhead { get { return _scanhead; } set { _scanhead = value; } }
        public double GalvoToPixelScale { get { return _galvoToPixelScale; } set { _galvoToPixelScale = value; } }
        public string Version { get { return _version; } set { _version = value; } }
        public bool UsingSnapshotData { get { return _usingSnapshotData; } set { _usingSnapshotData = value; } }
        public bool Success { get { return _success; } set { _success = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }
        public bool CalSheetMode { get { return _calSheetMode; } set { _calSheetMode = value; } }
        public bool SideCameraMode { get { return _sideCameraMode; } set { _sideCameraMode = value; } }
        public bool MarkingEnabled { get { return _markingEnabled; } set { _markingEnabled = value; } }

        public string CorrectionNameDefault
        {
            get { return _correctionNameDefault; }
            set { _correctionNameDefault = value; }
        }

        public bool SuperUser { get { return _superUser; } set { _superUser = value; } }
        public bool Demo { get { return _demo; } set { _demo = value; } }

        // Constructor
        public HardwareConfigurationReplyMsg() : base(UIMessageIDs.HARDWARE_CONFIGURATION_REPLY_MSG_ID)
        {
            // Registers all sixteen reply fields with the key names that Pack and Unpack use. A
            // field added to this class needs a matching line here, in Pack and in Unpack.
            _configurationName = AddMessageElement("ConfigurationName", _configurationName);
            _bitsPerMM = AddMessageElement("BitsPerMM", _bitsPerMM);
            _workspaceSize = AddMessageElement("WorkspaceSize", _workspaceSize);
            _camera = AddMessageElement("Camera", _camera);
            _scanhead = AddMessageElement("Scanhead", _scanhead);
            _galvoToPixelScale = AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
            _version = AddMessageElement("Version", _version);
            _usingSnapshotData = AddMessageElement("UsingSnapshotData", _usingSnapshotData);
            _success = AddMessageElement("Success", _success);
            _notes = AddMessageElement("Notes", _notes);
            _calSheetMode = AddMessageElement("CalSheetMode", _calSheetMode);
            _sideCameraMode = AddMessageElement("SideCameraMode", _sideCameraMode);
            _markingEnabled = AddMessageElement("MarkingEnabled", _markingEnabled);
            _correctionNameDefault = AddMessageElement("CorrectionNameDefault", _correctionNameDefault);
            _superUser = AddMessageElement("SuperUser", _superUser);
            _demo = AddMessageElement("Demo", _demo);
        }

        // Packs the member variables into a message string.
        public override byte[] Pack()
        {
            // Re-adds the current values of all sixteen fields before finishing, so values set
            // through the properties after construction are the ones sent.
            AddMessageElement("ConfigurationName", _configurationName);
            AddMessageElement("BitsPerMM", _bitsPerMM);
            AddMessageElement("WorkspaceSize", _workspaceSize);
            AddMessageElement("Camera", _camera);
            AddMessageElement("Scanhead", _scanhead);
            AddMessageElement("GalvoToPixelScale", _galvoToPixelScale);
            AddMessageElement("Version", _version);
            AddMessageElement("UsingSnapshotData", _usingSnapshotData);
            AddMessageElement("Success", _success);
            AddMessageElement("Notes", _notes);
            AddMessageElement("CalSheetMode", _calSheetMode);
            AddMessageElement("SideCameraMode", _sideCameraMode);
            AddMessageElement("MarkingEnabled", _markingEnabled);
            AddMessageElement("CorrectionNameDefault", _correctionNameDefault);
            AddMessageElement("SuperUser", _superUser);
            AddMessageElement("Demo", _demo);
            return EndMessageBuildup();
        }

        // Unpacks the member variables from the message data.
        public override void Unpack(ref string data, ref byte[] attachment)
        {
            // Loads the received message first, then passes each of the sixteen fields by ref to
            // GetMessageElement under the same key names used in Pack.
            StartMessageBreakdown(data, attachment);
            GetMessageElement("ConfigurationName", ref _configurationName);
            GetMessageElement("BitsPerMM", ref _bitsPerMM);
            GetMessageElement("WorkspaceSize", ref _workspaceSize);
            GetMessageElement("Camera", ref _camera);
            GetMessageElement("Scanhead", ref _scanhead);
            GetMessageElement("GalvoToPixelScale", ref _galvoToPixelScale);
            GetMessageElement("Version", ref _version);
            GetMessageElement("UsingSnapshotData", ref _usingSnapshotData);
            GetMessageElement("Success", ref _success);
            GetMessageElement("Notes", ref _notes);
            GetMessageElement("CalSheetMode", ref _calSheetMode);
            GetMessageElement("SideCameraMode", ref _sideCameraMode);
            GetMessageElement("MarkingEnabled", ref _markingEnabled);
            GetMessageElement("CorrectionNameDefault", ref _correctionNameDefault );
            GetMessageElement("SuperUser", ref _superUser);
            GetMessageElement("Demo", ref _demo);
        }
    }
}
