using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using UICommon;

namespace TeldaTix
{
    /// <summary>
    /// A data container that can holds all data types, that was
    /// returned from the SOLLAREN Product Vision Engine
    /// </summary>
    public class SOLLARENDataContainer
    {
        private int _iteration = 0;
        /// <summary>
        /// jobName is the name of the job track data was requested
        /// </summary>
        public string JobName
        {
            get { return _jobName; }
            set { _jobName = value; }
        }
        private string _jobName = "";
        /// <summary>
        /// tapName is the name of the tap track data is requested
        /// </summary>
        public string TapName
        {
            get { return _tapName; }
            set { _tapName = value; }
        }
        private string _tapName = "";
        /// <summary>
        /// iteration is the iteration of the job track data is requested
        /// </summary>
        public int Iteration
        {
            get { return _iteration; }
            set { _iteration = value; }
        }
        private bool _valid = false;
        /// <summary>
        /// valid is used to track if the data field holds valid data
        /// </summary>
        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }
        private UICommon.DataContainer _data;
        /// <summary>
        /// data is the wrapped field used to hold all the data types
        /// </summary>
        public UICommon.DataContainer Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Valid = true;
            }
        }

        /// <summary>
        /// empty constructor
        /// </summary>
        public SOLLARENDataContainer()
        {
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="jobName"></param>
        /// <param name="tapName"></param>
        /// <param name="iteration"></param>
        public SOLLARENDataContainer(string jobName, string tapName, int iteration)
        {
            JobName = jobName;
            TapName = tapName;
            Iteration = iteration;
            Valid = false;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="jobName"></param>
        /// <param name="tapName"></param>
        /// <param name="iteration"></param>
        /// <param name="data"></param>
        public SOLLARENDataContainer(string jobName, string tapName, int iteration, UICommon.DataContainer data)
        {
            JobName = jobName;
            TapName = tapName;
            Iteration = iteration;
            Data = data;
        }
        /// <summary>
        /// copy constructor for a SOLLARENDataContainer
        /// </summary>
        /// <param name="other">other is the object of SOLLARENDataContainer to copy back.</param>
        public SOLLARENDataContainer(SOLLARENDataContainer other)
        {
            JobName = other.JobName;
            TapName = other.TapName;
            Iteration = other.Iteration;
            Data = other.Data;
        }
        /// <summary>
        /// DataType returns the enumerated type of the data contained in the SOLLARENDataContainer
        /// </summary>
        /// <returns></returns>
        public UICommon.DataTypeEnum DataType()
        {
            UICommon.DataTypeEnum result = DataTypeEnum.eOpq;
            if (Data != null)
            {
                result = Data.DataType;
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type UICommon.Circle
        /// returns true if the data type in the container is a UICommon.Circle
        /// and false otherwise.  The value in rData will hold the UICommon.Circle value,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.Circle rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eCircle)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type UICommon.Cross
        /// returns true if the data type in the container is a UICommon.Cross
        /// and false otherwise.  The value in rData will hold the UICommon.Cross value,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.Cross rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eCross)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type double
        /// returns true if the data type in the container is a double
        /// and false otherwise.  The value in rData will hold the double value,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref double rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eDbl)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type FlatImage
        /// returns true if the data type in the container is a FlatImage
        /// and false otherwise.  The value in rData will hold the FlatImage,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.FlatImage rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eFlatImage)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type int
        /// returns true if the data type in the container an int
        /// and false otherwise.  The value in rData will hold the int value,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref int rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eInt)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type Line
        /// returns true if the data type in the container is a Line
        /// and false otherwise.  The value in rData will hold the Line,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.Line rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eLine)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type ORS
        /// returns true if the data type in the container is a ORS
        /// and false otherwise.  The value in rData will hold the ORS,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.OrsStruct rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.eORS)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type PT2D
        /// returns true if the data type in the container is a PT2D
        /// and false otherwise.  The value in rData will hold the PT2D,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.Point2D rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.ePt2d)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
        /// <summary>
        /// GetValue overload that takes a return value of type PRS
        /// returns true if the data type in the container is a PRS
        /// and false otherwise.  The value in rData will hold the PRS,
        /// otherwise rData is unchanged.
        /// </summary>
        /// <param name="rData">return value of the value in the container</param>
        /// <returns>true on success, false otherwise</returns>
        public bool GetValue(ref UICommon.PRS rData)
        {
            bool result = false;
            if (Valid && Data.DataType == DataTypeEnum.ePrs)
            {
                result = Data.GetData(ref rData);
            }
            return result;
        }
    };
    
    public class SOLLARENVisionMonitor
    {
        public delegate void SOLLAREN_VISION_NOTIFY_EVENT(string jobName, string tapName, int iteration);

        private static int _calibrationFactor = 1;
        private static bool _droppedconnection = false;
        private static List<UICommon.Pair<string, DataTypeEnum>> _dataSourceList = new List<UICommon.Pair<string, DataTypeEnum>>();
        private static bool _engineConnected = false;
        private static List<string> _jobList = new List<string>();
        private static UICommon.NetworkInterface _networkIf = null;
        private static event SOLLAREN_VISION_NOTIFY_EVENT _notifyEvent = null;
        private static SOLLARENDataContainer _requestedData = null;
        private static bool _requestResult = false;
        private static int CONNECTION_TIMEOUT = 5000; // 5 seconds, overall timeout in milliseconds.
        private static bool _timedOut = false;
        private static bool _waitingForData = false;

        private const string FETCH_DATA_REQUEST = "Fetch Data Request";

        /// <summary>
        /// Event raised when the network connection to the engine is lost.
        /// </summary>
        public static event EventHandler _connectionToEngineWasLostEvent = null;
        /// <summary>
        /// Event raised when the network connection to the engine is lost.
        /// </summary>
        public static System.EventHandler ConnectionToEngineWasLostEvent
        {
            get { return _connectionToEngineWasLostEvent; }
            set { _connectionToEngineWasLostEvent = value; }
        }

        /// <summary>
        /// Event raised when the engine notifies that a track is finished
        /// </summary>
        public static SOLLARENVisionMonitor.SOLLAREN_VISION_NOTIFY_EVENT NotifyEvent
        {
            get { return _notifyEvent; }
            set { _notifyEvent = value; }
        }
        private static SOLLAREN_VISION_ANGLE_UNIT _angleUnits = SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES;
        /// <summary>
        /// The unit of angle to be returned from the engine
        /// </summary>
        public static SOLLAREN_VISION_ANGLE_UNIT AngleUnits
        {
            get { return _angleUnits; }
            set { _angleUnits = value; }
        }
        private static SOLLAREN_VISION_DISTANCE_UNIT _distanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE;
        /// <summary>
        /// The unit of distance to be returned from the engine
        /// </summary>
        public static SOLLAREN_VISION_DISTANCE_UNIT DistanceUnits
        {
            get { return _distanceUnits; }
            set { _distanceUnits = value; }
        }
        private static string _hostAddress = "127.0.0.1";
        /// <summary>
        /// The IP Address that the production program functioning as the Vision Monitor should use when attempting to connect with the engine.
        /// </summary>
        public static string HostAddress
        {
            get { return _hostAddress; }
            set { _hostAddress = value; }
        }
        private static bool _logProductionInterface = false;
        /// <summary>
        /// Use this flag to turn logging on or off.
        /// </summary>
        public static bool LogProductionInterface
        {
            get { return _logProductionInterface; }
            set { _logProductionInterface = value; }
        }
        private static int _portNumber = 11111;
        /// <summary>
        /// The Port number that the production program should use when attempting to connect with the engine.
        /// </summary>
        public static int PortNumber
        {
            get { return _portNumber; }
            set { _portNumber = value; }
        }
        private static string _reasonForFailure = "";
        /// <summary>
        /// If there was a problem creating a connection to the SOLLAREN Product Vision Engine, this string may be checked to find out what the problem was.
        /// </summary>
        public static string ReasonForFailure
        {
            get { return _reasonForFailure; }
            set { _reasonForFailure = value; }
        }
        private static int _timeOutPeriodMs = CONNECTION_TIMEOUT;
        /// <summary>
        /// SOLLARENVisionMonitor.TimeOutPeriod specifies how long operations should wait before they time out in milliseconds. Values less than 1000 will be ignored.
        /// </summary>
        public static int TimeOutPeriod
        {
            get { return _timeOutPeriodMs; }
            set { if (value >= 1000) _timeOutPeriodMs = value; }
        }

        /// <summary>
        /// Handle a data source reply message
        /// </summary>
        /// <param name="messageData">xml mesage data for the reply</param>
        /// <param name="attachmentData">binary data that contains the data source list</param>
        private static void HandleDataSourceReplyMsg(string messageData, byte[] attachmentData)
        {
            DataSourceReplyMsg reply = new DataSourceReplyMsg();

            try
            {
                reply.Unpack(ref messageData, ref attachmentData);
            }
            catch (System.Exception ex)
            {
                Log("Exception in HandleJobListReplyMsg unpacking: " + ex.Message);
                return;
            }

            if (!_waitingForData)
            {
                Log("Got unexpected job list");
                return;
            }

            _dataSourceList.Clear();
            Log("Data Tap List:");

            foreach (XmlElement elem in reply.DataSources)
            {
                string tapName = elem.Attributes.GetNamedItem("Name").Value;
                DataTypeEnum dataType = Conversions.StringToDataTypeEnum(elem.Attributes.GetNamedItem("DataType").Value);
                _dataSourceList.Add(new UICommon.Pair<string, DataTypeEnum>(tapName, dataType));
                Log("--> " + tapName);
            }

            _requestResult = reply.Success;
            _waitingForData = false;
        }
        /// <summary>
        /// Handle a fetch data reply message
        /// </summary>
        /// <param name="messageData">xml mesage data for the reply</param>
        /// <param name="attachmentData">binary data that contains the data source list</param>
        private static void HandleFetchDataReplyMsg(string messageData, byte[] attachmentData)
        {
            FetchDataReplyMsg reply = new FetchDataReplyMsg();

            try
            {
                reply.Unpack(ref messageData, ref attachmentData);
            }
            catch (System.Exception ex)
            {
                Log("Exception in FetchDataReplyMsg unpacking: " + ex.Message);
                return;
            }

            if (!_waitingForData)
            {
                Log("Got unexpected data");
                return;
            }

            if (reply.JobName != _requestedData.JobName || reply.VarName != _requestedData.TapName || reply.Iteration != _requestedData.Iteration)
            {
                Log("Got incorrect data");
                return;
            }
            _requestedData.Data = SOLLARENVisionMonitor.GetDataContainer(reply, _angleUnits, _distanceUnits);
            
            _requestResult = true;
            _waitingForData = false;
        }
        /// <summary>
        /// Handle a hardware configuration reply message
        /// </summary>
        /// <param name="messageData">xml mesage data for the reply</param>
        /// <param name="attachmentData">binary data that contains the hardware configuration list</param>
        private static void HandleHardwareConfigReplyMsg(string messageData, byte[] attachmentData)
        {
            HardwareConfigurationReplyMsg reply = new HardwareConfigurationReplyMsg();
            try
            {
                reply.Unpack(ref messageData, ref attachmentData);
            }
            catch (System.Exception ex)
            {
                Log("Exception in HandleNotifyMsg unpacking: " + ex.Message);
                return;
            }

            if (!_waitingForData)
            {
                Log("Got unexpected configuration message");
                return;
            }

            _calibrationFactor = reply.BitsPerMM;
            Log("Calibraiton Factor: " + _calibrationFactor.ToString());

            _requestResult = reply.Success;
            _waitingForData = false;
        }
        /// <summary>
        /// Handle a job list reply message
        /// </summary>
        /// <param name="messageData">xml mesage data for the reply</param>
        /// <param name="attachmentData">binary data that contains the job list</param>
        private static void HandleJobListReplyMsg(string messageData, byte[] attachmentData)
        {
            JobListReplyMsg reply = new JobListReplyMsg();

            try
            {
                reply.Unpack(ref messageData, ref attachmentData);
            }
            catch (System.Exception ex)
            {
                Log("Exception in HandleJobListReplyMsg unpacking: " + ex.Message);
                return;
            }

            if (!_waitingForData)
            {
                Log("Got unexpected job list");
                return;
            }

            _jobList.Clear();
            Log("Job List:");

            foreach (XmlElement elem in reply.JobList)
            {
                string jobName = elem.Attributes.GetNamedItem("Name").Value;
                _jobList.Add(jobName);
                Log("--> " + jobName);
            }

            _requestResult = reply.Success;
            _waitingForData = false;
        }
        /// <summary>
        /// Handle a notify message
        /// </summary>
        /// <param name="messageData">xml mesage data for the notify</param>
        /// <param name="attachmentData">binary data that contains the notify</param>
        private static void HandleNotifyMsg(string messageData, byte[] attachmentData)
        {
            NotifyMsg msg = new NotifyMsg();

            try
            {
                msg.Unpack(ref messageData, ref attachmentData);
            }
            catch (System.Exception ex)
            {
                Log("Exception in HandleNotifyMsg unpacking: " + ex.Message);
                return;
            }

            if (_notifyEvent != null)
            {
                _notifyEvent(msg.JobName, msg.VariableName, msg.Iteration);
            }
        }
        /// <summary>
        /// Create a network interface object to be used to communicate via Message objects. 
        /// All communication with the engine is done through this network interface object.
        /// No other network communication calls, with the exception of the Message derived 
        /// classes and the NetworkInterface class itself, should be made.
        /// </summary>
        /// <returns>true, if connection succeeded</returns>
        public static bool ConnectToEngine()
        {
            if ((_networkIf != null) && _engineConnected)
			{
				return true;
			}

			Log("Creating Network Interface");

			DisconnectFromEngine();
			_networkIf = new NetworkInterface(_hostAddress, _portNumber);
			_networkIf.ConnectionWasLost += SOLLARENVisionMonitor.ConnectionWasLost;
			Log("Network Interface Created");

			_engineConnected = false;
			_droppedconnection = false;

			if (!ConnectToInterface(TimeOutPeriod))
			{
				ReasonForFailure = "Failed to connect, timed out.";
				return false;
			}

			// Get Hardware Configuration Info

			HardwareConfigurationRequestMsg configMsg = new HardwareConfigurationRequestMsg();
			using (new TimeOutWrapper("RequestHardwareConfiguration", TimeOutPeriod))
			{
				_waitingForData = true;
				_requestResult = false;
				_networkIf.Send(configMsg);						// Asynchronous send
				WaitForReply();
			}

			if (!_requestResult)
			{
				return false;
			}

			_engineConnected = true;
			_droppedconnection = false;
			_timedOut = false;
			_waitingForData = false;

			return true;
        }
        /// <summary>
        /// Disconnects from the SOLLAREN Product Vision Engine by closing the network connection
        /// </summary>
        /// <returns>returns true on success, false otherwise</returns>
        public static bool DisconnectFromEngine()
        {
            bool result = false;
            try
            {
                if (_networkIf != null)
                {
                    _networkIf.ConnectionWasLost -= SOLLARENVisionMonitor.ConnectionWasLost;
                    if (_networkIf.IsConnected)
                    {
                        _networkIf.Close();
                        _engineConnected = false;
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Method to request a job's tap data
        /// </summary>
        /// <param name="jobName">name of the job to to get data for</param>
        /// <param name="tapName">name of the tap of the job for which to get data</param>
        /// <param name="iteration">iteration of the job for which to get data</param>
        /// <param name="rData">the fixed data for the job and tap are returned in this SOLLARENDataContiner</param>
        /// <returns>Status of the request as an SOLLAREN_VISION_TASK_RESULTS</returns>
        public static SOLLAREN_VISION_TASK_RESULTS RequestData(string jobName, string tapName, int iteration, ref SOLLARENDataContainer rData)
        {
            Log("Request Tap Data from Engine");

            if (!_engineConnected)
            {
                Log("Engine Not running");
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
            }
            if (_waitingForData)
            {
                Log("Waiting for previous request");
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_BUSY;
            }
            FetchDataRequestMsg request = new FetchDataRequestMsg();
            request.JobName = jobName;
            request.VariableName = tapName;
            request.Iteration = iteration;

            _requestedData = new SOLLARENDataContainer(jobName, tapName, iteration);
            using (new TimeOutWrapper(FETCH_DATA_REQUEST, TimeOutPeriod))
            {
                _waitingForData = true;
                _networkIf.Send(request);						// Asynchronous send
                WaitForReply();
            }

            if (_requestedData.Valid == true)
            {
                rData = new SOLLARENDataContainer(_requestedData);
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
            }
            
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
        }
        /// <summary>
        /// Gets the vision task list from the engine.
        /// </summary>
        /// <param name="rList">list of the vision tasks returned on a success</param>
        /// <returns>Status of the request as an SOLLAREN_VISION_TASK_RESULTS</returns>
        public static SOLLAREN_VISION_TASK_RESULTS RequestVisionTaskList(ref List<string> rList)
        {
            Log("Request Vision Task List from Engine");

            if (!_engineConnected)
            {
                Log("Not Connected");
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
            }
            if (_waitingForData)
            {
                Log("Waiting for previous request");
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_BUSY;
            }

            JobListRequestMsg request = new JobListRequestMsg();
            request.Type = "Job";

            using (new TimeOutWrapper("RequestVisionTaskList", TimeOutPeriod))
            {
                _waitingForData = true;
                _requestResult = false;
                _networkIf.Send(request);						// Asynchronous send
                WaitForReply();
            }
            if (_requestResult)
            {
                rList = new List<string>(_jobList);
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
            }

            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
        }
        /// <summary>
        /// SOLLARENVisionMonitor.RequestVisionTaskTapList is used to get the list of tap names and 
        /// their data types for a vision task
        /// </summary>
        /// <param name="jobName">Name of job from which to retrieve its tap list.</param>
        /// <param name="rList">The tap names and data types are returned in this parameter.</param>
        /// <returns>Status of the request as an SOLLAREN_VISION_TASK_RESULTS</returns>
        public static SOLLAREN_VISION_TASK_RESULTS RequestVisionTaskTapList(string jobName, ref List<UICommon.Pair<string, DataTypeEnum>> rList)
        {
            Log("Request Vision Task Tap List from Engine");

            if (!_engineConnected)
            {
                Log("Not Connected");
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
            }
            if (_waitingForData)
            {
                Log("Waiting for previous request");
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_BUSY;
            }

            DataSourceRequestMsg request = new DataSourceRequestMsg();
            request.JobName = jobName;

            using (new TimeOutWrapper("RequestVisionTaskTapList", TimeOutPeriod))
            {
                _waitingForData = true;
                _requestResult = false;
                _networkIf.Send(request);						// Asynchronous send
                WaitForReply();
            }
            if (_requestResult)
            {
                rList = new List<UICommon.Pair<string, DataTypeEnum>>(_dataSourceList);
                return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
            }

            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
        }
        /// <summary>
        /// Given a timeout period, ConnectToInterface will periodically keep trying to connect to the
        /// engine at the pre-defined host and port. The connect operation is considered successful,
        /// if the connection finishes before the timeout period.
        /// </summary>
        /// <param name="timeout">the time in milliseconds to wait for a connection to complete successfully</param>
        /// <returns></returns>
        private static bool ConnectToInterface(int timeout)
        {
            TimeOutManager.Start();
            TimeOutManager.TimedOutEvent -= SOLLARENVisionMonitor.OperationTimedOutEvent;
            TimeOutManager.TimedOutEvent += SOLLARENVisionMonitor.OperationTimedOutEvent;

            Log("Connecting to Network Interface: " + timeout);

            int timeDelaySinceLastTry = 100;
            long finishTime = (System.DateTime.Now.Ticks / 10000) + timeout;

            while (!_networkIf.Open())
            {
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(timeDelaySinceLastTry));
                if ((System.DateTime.Now.Ticks / 10000) > finishTime)
                {
                    Log("Failed to connect");
                    ReasonForFailure = "Failed to connect";
                    return false;
                }
            }

            Log("Connected");
            Log("Registering for messages");

            _networkIf.RegisterForMessage(UIMessageIDs.DATA_SOURCE_REPLY_MSG_ID, HandleDataSourceReplyMsg);
            _networkIf.RegisterForMessage(UIMessageIDs.FETCH_DATA_REPLY_MSG_ID, HandleFetchDataReplyMsg);
            _networkIf.RegisterForMessage(UIMessageIDs.HARDWARE_CONFIGURATION_REPLY_MSG_ID, HandleHardwareConfigReplyMsg);
            _networkIf.RegisterForMessage(UIMessageIDs.JOB_LIST_REPLY_MSG_ID, HandleJobListReplyMsg);
            _networkIf.RegisterForMessage(UIMessageIDs.NOTIFY_MSG_ID, HandleNotifyMsg);

            return true;
        }
        /// <summary>
        /// ConnectionWasLost is the callback method to notify when a the Engine to Monitor connection becomes broken.
        /// </summary>
        /// <param name="sender">Object from which this callback originated.</param>
        /// <param name="e">Event arguments object</param>
        private static void ConnectionWasLost(System.Object sender, System.EventArgs e)
        {
            Log("Connection Was Lost");

            TimeOutManager.Reset();

            _engineConnected = _networkIf.IsConnected;

            // Fire off event
            if (ConnectionToEngineWasLostEvent != null)
            {
                ConnectionToEngineWasLostEvent(new object (), new EventArgs());
            }

            _droppedconnection = true;
        }        
        /// <summary>
        /// Takes a FetchDataReplyMsg and returns the DataContainer. 
        /// It will also convert the data to the desired units if necessary.
        /// </summary>
        /// <param name="msg">FetchDataReplyMsg returned from the engine.</param>
        /// <param name="angUnits">The units of angle the data should be converted to.</param>
        /// <param name="dstUnits">The units of distance the date should be converted to.</param>
        /// <returns>The DataContainer that holds the FetchDataReplyMsg for this application.</returns>
        private static UICommon.DataContainer GetDataContainer(FetchDataReplyMsg msg, SOLLAREN_VISION_ANGLE_UNIT angUnits, SOLLAREN_VISION_DISTANCE_UNIT dstUnits)
        {
            UICommon.DataContainer result = msg.DataValue;

            SOLLAREN_VISION_ANGLE_UNIT msgAngUnits = SOLLARENVisionMonitor.StringToAngUnits(msg.AngleUnits);
            SOLLAREN_VISION_DISTANCE_UNIT msgDstUnits = SOLLARENVisionMonitor.StringToDistUnits(msg.DistanceUnits);

            //We need to modify the data depending on what type it is.
            //Ints are not changed since they are never in either angle or distance units.
            if (result.DataType == DataTypeEnum.eInt)
            {
                return result;
            }
            else if (result.DataType == DataTypeEnum.eDbl)
            {
                if (angUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES
                    && msgAngUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_RADIANS)
                {
                    //Convert the double from radians to degrees.
                    double value = 0;
                    result.GetData(ref value);
                    result = new UICommon.DataContainer(DataTypeEnum.eDbl, value * 57.2958);
                }

                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the double from workspace to mm.
                    double value = 0;
                    result.GetData(ref value);
                    result = new UICommon.DataContainer(DataTypeEnum.eDbl, value / _calibrationFactor);
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the double from workspace to inches.
                    double value = 0;
                    result.GetData(ref value);
                    result = new UICommon.DataContainer(DataTypeEnum.eDbl, value / _calibrationFactor / 25.4);
                }
            }
            else if (result.DataType == DataTypeEnum.eLine)
            {
                if (angUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES
                    && msgAngUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_RADIANS)
                {
                    //Convert the line angle from radians to degrees.
                    UICommon.Line val = new UICommon.Line();
                    result.GetData(ref val);
                    val.Angle *= 57.2958;
                }

                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the line radius from workspace to mm.
                    UICommon.Line val = new UICommon.Line();
                    result.GetData(ref val);
                    val.Radius = val.Radius / _calibrationFactor;
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the line radius from workspace to inches.
                    UICommon.Line val = new UICommon.Line();
                    result.GetData(ref val);
                    val.Radius = val.Radius / _calibrationFactor;
                    val.Radius = val.Radius / 25.4;
                }
            }
            else if (result.DataType == DataTypeEnum.eCircle)
            {
                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the circle from workspace to mm.
                    UICommon.Circle val = new UICommon.Circle();
                    result.GetData(ref val);
                    val.Center.X = val.Center.X / _calibrationFactor;
                    val.Center.Y = val.Center.Y / _calibrationFactor;
                    val.Radius = val.Radius / _calibrationFactor;
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the circle from workspace to inches.
                    UICommon.Circle val = new UICommon.Circle();
                    result.GetData(ref val);
                    val.Center.X = val.Center.X / _calibrationFactor;
                    val.Center.X = val.Center.X / 25.4;
                    val.Center.Y = val.Center.Y / _calibrationFactor;
                    val.Center.Y = val.Center.Y / 25.4;
                    val.Radius = val.Radius / _calibrationFactor;
                    val.Radius = val.Radius / 25.4;
                }
            }
            else if (result.DataType == DataTypeEnum.eCross)
            {
                if (angUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES
                    && msgAngUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_RADIANS)
                {
                    //Convert the cross angles from radians to degrees.
                    UICommon.Cross val = new UICommon.Cross();
                    result.GetData(ref val);
                    val.Rotation *= 57.2958;
                    val.Skew *= 57.2958;
                }

                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the cross from workspace to mm.
                    UICommon.Cross val = new UICommon.Cross();
                    result.GetData(ref val);
                    val.Center.X = val.Center.X / _calibrationFactor;
                    val.Center.Y = val.Center.Y / _calibrationFactor;
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the cross from workspace to inches.
                    UICommon.Cross val = new UICommon.Cross();
                    result.GetData(ref val);
                    val.Center.X = val.Center.X / _calibrationFactor;
                    val.Center.X = val.Center.X / 25.4;
                    val.Center.Y = val.Center.Y / _calibrationFactor;
                    val.Center.Y = val.Center.Y / 25.4;
                }
            }
            else if (result.DataType == DataTypeEnum.eImage
                || result.DataType == DataTypeEnum.eFlatImage)
            { }
            else if (result.DataType == DataTypeEnum.ePt2d)
            {
                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the point from workspace to mm.
                    UICommon.Point2D value = new UICommon.Point2D();
                    result.GetData(ref value);
                    value.X = value.X / _calibrationFactor;
                    value.Y = value.Y / _calibrationFactor;
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the point from workspace to inches.
                    UICommon.Point2D value = new UICommon.Point2D();
                    result.GetData(ref value);
                    value.X = value.X / _calibrationFactor / 25.4;
                    value.Y = value.Y / _calibrationFactor / 25.4;
                }
            }
            else if (result.DataType == DataTypeEnum.eRect
                || result.DataType == DataTypeEnum.eAv4Rect)
            { }
            else if (result.DataType == DataTypeEnum.ePrs)
            {
                if (angUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES
                    && msgAngUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_RADIANS)
                {
                    //Convert the Position Rotation Scale angle from radians to degrees.
                    UICommon.PRS val = new UICommon.PRS();
                    result.GetData(ref val);
                    val.Rotation *= 57.2958;
                }

                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the Position Rotation Scale from workspace to mm.
                    UICommon.PRS val = new UICommon.PRS();
                    result.GetData(ref val);
                    val.Offset.X = val.Offset.X / _calibrationFactor;
                    val.Offset.Y = val.Offset.Y / _calibrationFactor;
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the point from workspace to inches.
                    UICommon.PRS val = new UICommon.PRS();
                    result.GetData(ref val);
                    val.Offset.X = val.Offset.X / _calibrationFactor;
                    val.Offset.X = val.Offset.X / 25.4;
                    val.Offset.Y = val.Offset.Y / _calibrationFactor;
                    val.Offset.Y = val.Offset.Y / 25.4;
                }
            }
            else if (result.DataType == DataTypeEnum.eORS)
            {
                if (angUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES
                    && msgAngUnits == SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_RADIANS)
                {
                    //Convert the Origin Rotation Scale angle from radians to degrees.
                    UICommon.OrsStruct val = new UICommon.OrsStruct();
                    result.GetData(ref val);
                    val.Rotation *= 57.2958;
                }

                if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the Origin Rotation Scale from workspace to mm.
                    UICommon.OrsStruct val = new UICommon.OrsStruct();
                    result.GetData(ref val);
                    val.Offset.X = val.Offset.X / _calibrationFactor;
                    val.Offset.Y = val.Offset.Y / _calibrationFactor;                	
                }
                else if (dstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES
                    && msgDstUnits == SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE)
                {
                    //Convert the Origin Rotation Scale from workspace to inches.
                    UICommon.OrsStruct val = new UICommon.OrsStruct();
                    result.GetData(ref val);
                    val.Offset.X = val.Offset.X / _calibrationFactor;
                    val.Offset.Y = val.Offset.Y / _calibrationFactor;
                    val.Offset.X = val.Offset.X / 25.4;
                    val.Offset.Y = val.Offset.Y / 25.4;
                }
            }
            return result;
        }
        /// <summary>
        /// Write a log message. All logs written will be prepended with
        /// the timestamp and the thread id.
        /// </summary>
        /// <param name="msg">The message to be written to the log</param>
        private static void Log(string msg)
        {
            try
            {
                if (LogProductionInterface)
                {
                    Logger.Log(msg);
                }
            }
            catch (System.Exception) { }
        }

        private static void OperationTimedOutEvent(string operationName)
        {
            _timedOut = true;
            Log("Timed out during: " + operationName);
        }
        /// <summary>
        /// This function does NOT check for the validity of the string
        /// in a user specified manner.
        /// </summary>
        /// <param name="units">The units of angle to convert</param>
        /// <returns>No error checking is done, but the return type
        /// will default to none.</returns>
        private static SOLLAREN_VISION_ANGLE_UNIT StringToAngUnits(string units)
        {
            if (units == "Radians")
            {
                return SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_RADIANS;
            }
            else if (units == "Degrees")
            {
                return SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES;
            }
            else
            {
                return SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_NONE;
            }
        }
        /// <summary>
        /// This function does NOT check for the validity of the string
        /// in a user specified manner.
        /// </summary>
        /// <param name="units">The string of units to convert</param>
        /// <returns>No error checking is done but the return type
        /// will default to none.</returns>
        private static SOLLAREN_VISION_DISTANCE_UNIT StringToDistUnits(string units)
        {
            if (units == "Workspace")
            {
                return SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE;
            }
            else if (units == "MM")
            {
                return SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_MMS;
            }
            else if (units == "Inches")
            {
                return SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_INCHES;
            }
            else
            {
                return SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_NONE;
            }
        }
        /// <summary>
        /// Wait for a reply until it has returned, the operation timed out or the
        /// connection was dropped, then continue on with execution.
        /// </summary>
        private static void WaitForReply()
        {
            while (_waitingForData && !_timedOut && !_droppedconnection)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(50.0));
            }

            _waitingForData = false;
            _timedOut = false;
        }
    }
}
