using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using UICommon;

namespace TeldaTix
{
   /// <summary>
   /// This is the only class that an external client should be using to access the SOLLAREN Vision Engine
   /// </summary>
   public class SOLLARENVisionEngine
   {
      /// <summary>
      /// Event triggered when a Task Result is ready
      /// </summary>
      public delegate void SOLLAREN_VISION_TASK_RESULT_EVENT(string taskName, string taskSummary, string taskResults);

      /// <summary>
      /// Event (Extended Version) triggered when a Task Result is ready
      /// </summary>
      public delegate void SOLLAREN_VISION_TASK_RESULT_EVENT_EX(string taskName, string taskSummary, string taskResults, byte[] taskAttachment);

      //////////////////////////////////////////////////////////////
      // Enumerations

      enum SOLLAREN_MODE
      {
         MODE_DONE,
         MODE_WAITING_ON_STATUS,
         MODE_WAITING_ON_LIST,
         MODE_WAITING_ON_LOAD,
         MODE_WAITING_ON_START,
         MODE_WAITING_ON_RESULTS,
         MODE_WAITING_ON_CALIBRATION
      }

      //////////////////////////////////////////////////////////////
      // Private Fields

      private static SOLLAREN_MODE _currentMode = SOLLAREN_MODE.MODE_DONE;
      private static bool _droppedconnection = false;
      private static Boolean _engineConnected = false;
      private static Process _engineProcess = new Process();
      private static Boolean _engineStarted = false;
      private static string _engineStatusString = "";
      private static bool _gotReply = false;
      private static System.Collections.Generic.List<string> _jobList = new System.Collections.Generic.List<string>();
      private static SOLLAREN_VISION_TASK_RESULTS _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
      private static string _jobResultString = "";
      private static string _quickCalibrationResults = "";
      private static NetworkInterface _networkIf = null;
      private static string _newJobName = "";
      private static bool _timedout = false;
      private static int CONNECTION_TIMEOUT = 5000;

      //////////////////////////////////////////////////////////////
      // Fields

      private static event SOLLAREN_VISION_TASK_RESULT_EVENT _visionTaskEvent = null;
      private static event SOLLAREN_VISION_TASK_RESULT_EVENT_EX _visionTaskEventEx = null;
      public static event EventHandler _connectionToEngineWasLostEvent = null;
      private static SOLLAREN_VISION_ANGLE_UNIT _angleUnits = SOLLAREN_VISION_ANGLE_UNIT.ANGLE_UNITS_DEGREES;
      private static SOLLAREN_VISION_DISTANCE_UNIT _distanceUnits = SOLLAREN_VISION_DISTANCE_UNIT.DISTANCE_UNITS_WORKSPACE;
      private static string _engineDirectory = "";
      private static bool _globalizeResults = false;
      private static  string _hostAddress = "127.0.0.1";
      private static bool _logClientInterface = false;
      private static string _logFilePath = "";
      private static int _portNumber = 22222;
      private static string _reasonForFailure = "";
      private static bool _restricted = true;
      private static bool _startMinimized = false;
      private static int _timeOutPeriod = CONNECTION_TIMEOUT;

      /// <summary>
      /// This callback will be triggered when the connection to the engine is dropped.  This also
      /// includes the case when the engine is shutdown (as opposed to shutting down engine with
      /// the calls provided in this module).  In either case, the external client will need to
      /// reconnect using the same mechanism used when intially starting (StartEngine)
      /// </summary>
      /// <param name="sender">Network Interface object</param>
      /// <param name="e"></param>
      public static void ConnectionWasLost(object sender, EventArgs e)
      {
         // Stops any running operation timer so a wait that the lost connection already ended is
         // not later marked as timed out.
         TimeOutManager.Reset();

         // _networkIf.IsConnected is read rather than forcing false, so _engineConnected follows
         // the interface's own state.
         _engineConnected = _networkIf.IsConnected;

         // If the client has registered an interest in connection loss, then
         // fire the handler function.
         if (ConnectionToEngineWasLostEvent != null)
         {
            ConnectionToEngineWasLostEvent(new object(), new System.EventArgs());
         }

         // Indicates the connection has been dropped.
         _droppedconnection = true;
         _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_LOSTCONNECTION;
         _currentMode = SOLLAREN_MODE.MODE_DONE;
      }

      /// <summary>Runs the specified job, using the specified user-provided offsets
      /// </summary>
      /// <param name="jobName">the name of the job to run</param>
      /// <param name="offsetX">user-provided X location offset</param>
      /// <param name="offsetY">user-provided Y location offset</param>
      /// <param name="solnOffsetX">user-provided X search area center offset</param>
      /// <param name="solnOffsetY">user-provided Y search area center offset</param>
      /// <returns>SOLLAREN_VISION_SUCCESS - on success, otherwise see enumeration for possible values
      /// </returns>
      public static SOLLAREN_VISION_TASK_RESULTS RunVisionTask(string jobName, double offsetX, double offsetY,
                                                     double solnOffsetX, double solnOffsetY)
      {
         Log("Run Vision Task: " + jobName);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         RunJobRequestMsg msg = new RunJobRequestMsg();
         msg.JobName = jobName;
         msg.Restricted = Restricted;
         msg.DistanceUnits = (int)DistanceUnits;
         msg.AngleUnits = (int)AngleUnits;

         // The offsets are written in the invariant culture that the engine reads, for example 1.5
         // as "1.5" on comma-decimal systems too.
         XmlElement e = msg.Modifications.OwnerDocument.CreateElement("Offset");
         e.SetAttribute("OffsetX", System.Convert.ToString(offsetX, CultureInfo.InvariantCulture));
         e.SetAttribute("OffsetY", System.Convert.ToString(offsetY, CultureInfo.InvariantCulture));
         e.SetAttribute("SolnOffsetX", System.Convert.ToString(solnOffsetX, CultureInfo.InvariantCulture));
         e.SetAttribute("SolnOffsetY", System.Convert.ToString(solnOffsetY, CultureInfo.InvariantCulture));
         msg.Modifications.AppendChild(e);

         using (var twObj = new TimeOutWrapper("RunVisionTask(Offset): " + jobName, TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_START;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         return _jobResult;
      }

      /// <summary>
      /// Runs the supplied job, replacing the iamge / locations supplied
      /// </summary>
      /// <param name="jobName">targeted job</param>
      /// <param name="mods">replacement images / locations</param>
      /// <returns></returns>
      public static SOLLAREN_VISION_TASK_RESULTS RunVisionTask(string jobName, List<ImageLocation> mods)
      {
         Log("Run Vision Task: " + jobName);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }
         // Image-location overrides are refused in restricted mode before anything is sent.
         if (Restricted) // Invalid under restricted mode
         {
            Log("Invalid function call while in restricted mode");
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
         }

         RunJobRequestMsg msg = new RunJobRequestMsg();
         msg.JobName = jobName;
         msg.Restricted = Restricted;
         msg.DistanceUnits = (int)DistanceUnits;
         msg.AngleUnits = (int)AngleUnits;

         foreach (ImageLocation loc in mods)
         {
            var elem = msg.Modifications.OwnerDocument.CreateElement("Adjustment");
            elem.SetAttribute("X", System.Convert.ToString(loc.X, CultureInfo.InvariantCulture));
            elem.SetAttribute("Y", System.Convert.ToString(loc.Y, CultureInfo.InvariantCulture));
            elem.SetAttribute("IO", System.Convert.ToString(loc.IO));
            msg.Modifications.AppendChild(elem);
         }

         using (var twObj = new TimeOutWrapper("RunVisionTask(Coords): " + jobName, TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_START;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         return _jobResult;
      }


      public static SOLLAREN_VISION_TASK_RESULTS RunVisionTask(string jobName)
      {
         Log("Run Vision Task: " + jobName);

         if (!_engineConnected)
         {
            Log("Return Value: " + SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING);
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         RunJobRequestMsg msg = new RunJobRequestMsg();
         msg.JobName = jobName;
         msg.DistanceUnits = (int)DistanceUnits;
         msg.AngleUnits = (int)AngleUnits;
         msg.Restricted = Restricted;

         using (var twObj = new TimeOutWrapper("RunVisionTask: " + jobName, TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_START;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         Log("Return Value: " + _jobResult);
         return _jobResult;
      }

      /// <summary>
      /// This call will request the Vision Engine to perform a Quick Camera Calibration using the Calibration Job Specified.
      /// This will update the current Camera Tranform in the engine
      /// NOTE: Caution should be used in using this function to insure the camera is mounted properly and does not move.
      ///
      /// </summary>
      /// <returns>Success/Failure</returns>
      public static SOLLAREN_VISION_TASK_RESULTS RunQuickCameraCalibration(string jobName, ref string rResults)
      {
         Log("Run Quick Camera Calibration");
         if (!_engineConnected)
         {
            Log("Engine Not running");
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         QuickCameraCalibrationRequestMsg msg = new QuickCameraCalibrationRequestMsg();
         msg.CalibrationJobName = jobName;
         msg.Update = true;

         // Send Msg and wait for reply
         _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_CALIBRATION;
         _gotReply = false;
         _networkIf.Send(msg);
         WaitForReply();

         if (_jobResult == SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS)
         {
            rResults = _quickCalibrationResults;
         }

         return _jobResult;

      }

      /// <summary>
      /// This call will make a task (Job) list request to the Vision Engine.  This list WILL
      /// hold the result of the request to the engine and can only be considered valid if
      /// the call to this function succeeds.  This information COULD BE considered invalid if
      /// at anytime the connection to the engine is lost
      /// </summary>
      public static SOLLAREN_VISION_TASK_RESULTS RequestVisionTaskList(ref List<string> rList)
      {
         Log("Request Vision Task List from Engine");
         if (!_engineConnected)
         {
            Log("Engine Not running");
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         JobListRequestMsg msg = new JobListRequestMsg();
         msg.Type = "Job";

         using (var twObj = new TimeOutWrapper("RequestVisionTaskList", TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_LIST;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         if (_jobResult == SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS)
         {
            rList = new List<string>(_jobList);
         }

         return _jobResult;
      }

      /// <summary>
      /// This call will make an engine status request to the Vision Engine.  This status information, if
      /// available, is merely a suggestion of status and cannot necessarily be considered valid for any
      /// operation.  The return value of this call and the contents of the status information may immediately
      /// become invalid at anytype for any reason.
      /// </summary>
      /// <returns>modifies the rStatus parameter with the current engine status as an Xml string, SOLLAREN_VISION_SUCCESS
      /// if the call is successful otherwise a positive number is returned that can provides an indication of problems
      /// </returns>
      public static SOLLAREN_VISION_TASK_RESULTS RequestVisionEngineStatus(ref string rStatus)
      {
         Log("Request Vision Engine Status");
         if (!_engineConnected)
         {
            Log("Engine Not running");
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         SystemStatusRequestMsg msg = new SystemStatusRequestMsg();

         using (var twObj = new TimeOutWrapper("RequestVisionEngineStatus", TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_STATUS;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         if (_jobResult == SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS)
         {
            rStatus = _engineStatusString;
         }

         return _jobResult;
      }

      /// <summary>
      /// Registered with TimeOutManager in StartEngine and raised when a TimeOutWrapper's period
      /// expires. Setting _timedout releases WaitForReply, and the caller returns
      /// SOLLAREN_VISION_TIMEOUT.
      /// </summary>
      private static void OperationTimedOutEvent(string operationName)
      {
         // A calibration can take a significant period of time to complete, so
         // timeouts are ignored while waiting on it.
         if (_currentMode == SOLLAREN_MODE.MODE_WAITING_ON_CALIBRATION)
         {
            return;
         }

         // _jobResult is set before _currentMode becomes MODE_DONE. A reply arriving after this
         // point is dropped by the handlers' mode checks, so the timeout result is kept.
         _timedout = true;
         _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_TIMEOUT;
         Log("Timed out during: " + operationName);
         _currentMode = SOLLAREN_MODE.MODE_DONE;
      }

      public static bool ConnectToEngine(int timeoutMs = 5000)
      {
         // Start server
         Log ("ConnectToEngine");
         Log ("Creating Network Interface: " +  _hostAddress + " (" + _portNumber + ") " + timeoutMs + "ms");
         // A new interface is created on every call, including each retry inside StartEngine. The
         // previous instance is unregistered and closed first.
         DisconnectFromEngine();
         _networkIf = new NetworkInterface (_hostAddress, _portNumber);

         // Register for disconnection events
         _networkIf.ConnectionWasLost += ConnectionWasLost;
         Log("Network Interface Created");

         // Cleared first, so every request method reports ENGINENOTRUNNING if this connect fails.
         _engineConnected = false;
         if (!ConnectToInterface(timeoutMs))
         {
            ReasonForFailure = "Failed to connect (timed out)";
            return false;
         }

         _engineConnected = true;

         // Indicates we're all clear to start making requests
         _droppedconnection = false;
         _timedout = false;
         _gotReply = false;
         return true;
      }

      public static bool DisconnectFromEngine()
      {
         Boolean disconnected = false;

         try
         {
            if (_networkIf == null)
            {
               return true;
            }

            // Unregister for disconnection events
            _networkIf.ConnectionWasLost -= ConnectionWasLost;

            // Disconnect from Engine
            if (_networkIf.IsConnected)
            {
               _networkIf.Close();
               disconnected = true;
            }
         }
         catch (Exception)
         {
            return false;
         }
         _engineConnected = false;
         return disconnected;
      }

      /// <summary>
      /// Starts the SOLLAREN Vision Engine located on the local system using the
      /// default configuration file.
      /// </summary>
      /// <returns>If successful, a true value will be returned and the engine will be
      /// started locally and (importantly) this library can make requests to
      /// the engine.  If the call fails false will be returned.</returns>
      public static Boolean StartEngine()
      {
         Log("StartEngine() Called");

         // Normal Start-up
         return StartEngine("");
      }

      /// <summary>
      /// Starts the SOLLAREN Vision Engine using the supplied configuration file.  If
      /// the file does not exist, the default configuration will be loaded.
      /// </summary>
      /// <param name="configFile">Path to the Vision Engine Configuration File</param>
      /// <returns>If successful, a true value will be returned and the engine will be
      /// started locally and (importantly) this library can make requests to
      /// the engine.  If the call fails false will be returned.</returns>
      public static Boolean StartEngine(string configFile)
      {
         Log("StartEngine(configFile) Called: " + configFile);
         // A repeated start on a live connection does nothing, and the new configFile is ignored.
         if (_engineConnected)
         {
            Log("Engine already started");
            return true;
         }

         // Start our monitoring
         TimeOutManager.Start();
         // The handler is removed before it is added, so it stays added once however often
         // StartEngine is called.
         TimeOutManager.TimedOutEvent -= new TimeOutManager.SOLLAREN_TIMEOUT_EVENT(OperationTimedOutEvent);
         TimeOutManager.TimedOutEvent += new TimeOutManager.SOLLAREN_TIMEOUT_EVENT(OperationTimedOutEvent);

         bool isLocal = false;

         try
         {
            if (HostAddress == "127.0.0.1")
            {
               string installDirectory = FindInstallDirectory();
               if (installDirectory.Length > 0)
               {
                  // EngineDirectory set by a client is overwritten here when the install path is
                  // found.
                  _engineDirectory = installDirectory + "\\Engine\\";
                  isLocal = true;
               }
            }
         }
         catch (Exception ex)
         {
            ReasonForFailure = ex.Message;
            return false;
         }

         _engineStarted = false;
         try
         {
            if (!isLocal)
            {
               Log("Calling ConnectToEngine: " + HostAddress);
               bool connected = ConnectToEngine(CONNECTION_TIMEOUT);
               Log("Connected to running process (remote)");
               return connected;
            }
            else
            {
               // See if there's already an instance running
               Log("Calling ConnectToEngine");
               // Tries an engine that is already running before launching a new process, so no
               // second instance is started.
               bool conn = ConnectToEngine(CONNECTION_TIMEOUT);
               if (conn)
               {
                  Log("Connected to running process (local)");
                  return conn;
               }

               // Mixes "\\Engine\\" with "/" to give a path such as
               // C:\X\Engine\/SOLLARENVisionEngine.exe, which Windows path handling accepts.
               _engineProcess.StartInfo.FileName = _engineDirectory + "/SOLLARENVisionEngine.exe";
               _engineProcess.StartInfo.WorkingDirectory = _engineDirectory;

               // Optional cmd-line argument
               if (configFile.Length != 0)
               {
                  // configFile is quoted, so a path with spaces reaches the engine as one argument.
                  // The static _engineProcess keeps Arguments from an earlier start when configFile
                  // is empty.
                  _engineProcess.StartInfo.Arguments = "--configfile \"" + configFile + "\"";
               }

               if (StartMinimized)
               {
                  _engineProcess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
               }

               // Start the process
               if (configFile.Length == 0)
               {
                  Log("Starting Engine Process: Default Configuration");
               }
               else
               {
                  Log("Starting Engine Process: " + configFile);
               }
               _engineProcess.Start();
               Log("Engine started");
               _engineStarted = true;

               // it can take a while for the engine process to start
               // wait until we can connect to the engine.
               conn = ConnectToEngine(TimeOutPeriod);
               if (!conn)
               {
                  Log ("Could not connect.  Shutting down Engine Process");
                  // Closes the process just launched, so a failed start does not leave an engine
                  // running without a connection.
                  ShutdownEngine();
               }

               return conn;
            }
         }
         catch (System.InvalidOperationException ex)
         {
            Log("Caught InvalidOperationException exception: " + ex);
            ReasonForFailure = "Caught InvalidOperationException exception: " + ex;
            return false;
         }
         catch (System.ComponentModel.Win32Exception ex)
         {
            Log("Caught Win32Exception exception: " + ex);
            ReasonForFailure = "Caught Win32Exception exception: " + ex;
            return false;
         }
      }

      /// <summary>
      /// This call requests that the vision engine be shutdown.
      /// </summary>
      public static void ShutdownEngine()
      {
         Log("Shutdown Engine");
         try
         {
            if (_engineStarted)
            {
               // CloseMainWindow only asks the process to close. A process started minimized or
               // without a window may keep running.
               _engineProcess.CloseMainWindow();
               _engineStarted = false;
            }

            if (_engineConnected)
            {
               _networkIf.Close();
               _engineConnected = false;
            }
         }
         catch (System.PlatformNotSupportedException ex)
         {
            Log("Caught PlatformNotSupportedException exception: " + ex);
            _engineConnected = false;
         }
         catch (System.InvalidOperationException ex)
         {
            Log("Caught InvalidOperationException exception: " + ex);
            _engineConnected = false;
         }
      }

      /// <summary>
      /// Obtains the commad-list for the specified job using the supplied X/Y minimum and maximum coordinim
      /// ates.  When provided with a imaging location specified by X/Y minimum and X/Y maximum, only a sing
      /// le reading will be made, regardless of the number of readings the job is configured to make and the
      /// center of the imaging area will be passed back as the imaging location in the result command-list.
      /// </summary>
      /// <returns>SOLLAREN_VISION_SUCCESS - on success, otherwise see enumeration for possible values</returns>
      public static SOLLAREN_VISION_TASK_RESULTS LoadGetImageTask(string jobName, ref string newJobName,
                                                              ref string commandList, double minX,
                                                              double minY, double maxX, double maxY)
      {
         Log("Load Get Image Task (with range): " + jobName);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         LoadGetImageRequestMsg msg = new LoadGetImageRequestMsg();
         msg.JobName = jobName;
         msg.NewJobName = newJobName;

         msg.DistanceUnits = (int)DistanceUnits;
         msg.AngleUnits = (int)AngleUnits;

         //Add Mod Node <Bounding MinX="0.7" MinY="0" MaxX="1.389" MaxY="0.292"/>
         XmlElement e = msg.Modifications.OwnerDocument.CreateElement("Bounding");
         e.SetAttribute("MinX", System.Convert.ToString(minX, CultureInfo.InvariantCulture));
         e.SetAttribute("MinY", System.Convert.ToString(minY, CultureInfo.InvariantCulture));
         e.SetAttribute("MaxX", System.Convert.ToString(maxX, CultureInfo.InvariantCulture));
         e.SetAttribute("MaxY", System.Convert.ToString(maxY, CultureInfo.InvariantCulture));
         msg.Modifications.AppendChild(e);

         using (var twObj = new TimeOutWrapper("LoadGetImageTask: " + jobName, TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_LOAD;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         if (_jobResult == SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS)
         {
            // The inner XML is wrapped so the caller gets one <CommandList> root element.
            // newJobName is changed only on success.
            commandList = "<CommandList>";
            commandList = commandList + _jobResultString;
            commandList = commandList + "</CommandList>";
            newJobName = _newJobName;
         }

         return _jobResult;
      }

      /// <summary>
      /// This method will release hardware resources if they are not used by another task.
      /// </summary>
      /// <param name="camera">Optional Name to Provide to Engine to identify the client.
      /// This allows the user to release a specific camera/lightfield named to them.
      /// Note if there is more than one camera registered under the same hardware id,
      /// this will not release the camera for the next camera using that same hardware.
      ///</param>
      /// <param name="scanhead">Optional Name to Provide to Engine to identify the client
      /// that is sending release scan-head command.
      /// This allows the user to release a specific scan-head named to them.
      /// Note if there is more than one scan-head registered under the same hardware id,
      /// this will not release the scan-head for the next camera using that same hardware
      /// </param>
      /// <returns></returns>
      public static SOLLAREN_VISION_TASK_RESULTS ReleaseHardware(string camera, string scanhead)
      {
         Log("Release Camera: " + camera + ", Scanhead: " + scanhead);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         ReleaseHardwareMsg msg = new ReleaseHardwareMsg();
         msg.Camera = camera;
         msg.Scanhead = scanhead;

         //Send Msg
         _networkIf.Send(msg);

         return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
      }

      /// <summary>
      /// Loads the specified job using its configured offsets
      /// </summary>
      /// <param name="jobName">the name of the job to load</param>
      /// <returns>SOLLAREN_VISION_SUCCESS - on success, otherwise see enumeration for possible values</returns>
      public static SOLLAREN_VISION_TASK_RESULTS LoadVisionTask(string jobName)
      {
         Log("Load Vision Task: " + jobName);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }
         if (Restricted) // Invalid under restricted mode
         {
            Log("Invalid function call while in restricted mode");
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
         }

         LoadJobRequestMsg msg = new LoadJobRequestMsg();
         msg.JobName = jobName;

         using (var twObj = new TimeOutWrapper("LoadVisionTask: " + jobName, TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_LOAD;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         return _jobResult;
      }

      /// <summary>
      /// Loads the specified job and returns its command-list
      /// </summary>
      /// <param name="jobName">the name of the job to load</param>
      /// <param name="commandList">The command-list for the specified job</param>
      /// <returns>SOLLAREN_VISION_SUCCESS - on success, otherwise see enumeration for possible values</returns>
      public static SOLLAREN_VISION_TASK_RESULTS LoadVisionTask(string jobName, ref string commandList)
      {
         Log("Load Vision Task: " + jobName);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         LoadJobRequestMsg msg = new LoadJobRequestMsg();
         msg.JobName = jobName;

         using (var twObj = new TimeOutWrapper("LoadVisionTask(Cmds)", TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_LOAD;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         if (_jobResult == SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS)
         {
            commandList = "<CommandList>";
            commandList = commandList + _jobResultString;
            commandList = commandList + "</CommandList>";
         }

         return _jobResult;
      }

      /// <summary>
      /// This call will load the specified vision task using the supplied message offset coordinates
      /// </summary>
      /// <param name="jobName">the name of the job to load</param>
      /// <param name="commandList">the command-list for the job</param>
      /// <param name="offsetX">The X offset in the current UI units</param>
      /// <param name="offsetY">The Y offset in current UI units</param>
      /// <param name="solnOffsetX">The solution X offset in the current UI units</param>
      /// <param name="solnOffsetY">The solbution Y offset in the current UI units</param>
      /// <returns>SOLLAREN_VISION_SUCCESS - on success, otherwise see enumeration for possible values
      /// </returns>
      public static SOLLAREN_VISION_TASK_RESULTS LoadVisionTask(string jobName, ref string commandList, double offsetX, double offsetY,
                                                     double solnOffsetX, double solnOffsetY)
      {
         Log("Load Vision Task (with offset): " + jobName);
         if (!_engineConnected)
         {
            return SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_ENGINENOTRUNNING;
         }

         LoadJobRequestMsg msg = new LoadJobRequestMsg();
         msg.JobName = jobName;

         msg.DistanceUnits = (int)DistanceUnits;
         msg.AngleUnits = (int)AngleUnits;

         XmlElement e = msg.Modifications.OwnerDocument.CreateElement("Offset");
         e.SetAttribute("OffsetX", System.Convert.ToString(offsetX, CultureInfo.InvariantCulture));
         e.SetAttribute("OffsetY", System.Convert.ToString(offsetY, CultureInfo.InvariantCulture));
         e.SetAttribute("SolnOffsetX", System.Convert.ToString(solnOffsetX, CultureInfo.InvariantCulture));
         e.SetAttribute("SolnOffsetY", System.Convert.ToString(solnOffsetY, CultureInfo.InvariantCulture));
         msg.Modifications.AppendChild(e);

         using (var twObj = new TimeOutWrapper("LoadVisionTask(Offset): " + jobName, TimeOutPeriod))
         {
            _currentMode = SOLLAREN_MODE.MODE_WAITING_ON_LOAD;
            _gotReply = false;
            _networkIf.Send(msg);
            WaitForReply();
         }

         if (_jobResult == SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS)
         {
            commandList = "<CommandList>";
            commandList = commandList + _jobResultString;
            commandList = commandList + "</CommandList>";
         }

         return _jobResult;
      }

      static void HandleJobListReplyMsg(string messageData, byte[] attachmentData)
      {
         JobListReplyMsg msg = new JobListReplyMsg();
         msg.Unpack(ref messageData, ref  attachmentData);

         // The message is unpacked before the mode check, so stray or late replies are parsed and
         // then dropped without changing any state.
         if (_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_LIST)
         {
            return;
         }

         // RequestVisionTaskList hands out a copy of _jobList, so a later list reply leaves the
         // caller's earlier result unchanged.
         _jobList.Clear();
         Log("Job List");

         foreach (XmlElement job in msg.JobList)
         {
            // Each job element must carry a Name attribute. Without one, GetNamedItem returns null
            // and this line throws.
            string jobName = job.Attributes.GetNamedItem("Name").Value;
            _jobList.Add(jobName);
            Log("--> " + jobName);
         }

         _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
         _gotReply = true;
      }

      static void HandleEngineStatusReplyMsg(string messageData, byte[] attachmentData)
      {
         SystemStatusReplyMsg msg = new SystemStatusReplyMsg();
         msg.Unpack(ref messageData, ref  attachmentData);

         if (_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_STATUS)
         {
            return;
         }

         Log("System Status");

         _engineStatusString = msg.Status.InnerXml;
         // Wraps the inner XML so rStatus is always one root element, for example
         // <Status>…</Status>.
         _engineStatusString = "<Status>" + _engineStatusString + "</Status>";

         _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
         _gotReply = true;
      }

      static void HandleQuickCameraCalibrationReplyMsg(string messageData, byte[] attachmentData)
      {
         QuickCameraCalibrationReplyMsg msg = new QuickCameraCalibrationReplyMsg();
         msg.Unpack(ref messageData, ref  attachmentData);

         if (_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_CALIBRATION)
         {
            return;
         }

         Log("Quick Camera Calibration Results");
         if (msg.Success)
         {
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
         }
         else
         {
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
         }

         // RunQuickCameraCalibration hands these results to its caller.
         _quickCalibrationResults = msg.Summary;

         _gotReply = true;
      }

      static void HandleRunJobReplyMsg(string messageData, byte[] attachmentData)
      {
         RunJobReplyMsg msg = new RunJobReplyMsg();
         msg.Unpack(ref messageData, ref  attachmentData);

         // Run replies are accepted in either the start or the results mode. Replies arriving in
         // any other mode are unpacked and then dropped.
         if ((_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_START)
            && (_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_RESULTS))
         {
            return;
         }

         string summary = msg.Summary;
         string jobName = msg.JobName;
         byte[] attach = attachmentData;

         // Rewrites invariant-format doubles into the current culture in place in msg.Results. For
         // example, "1.5" becomes "1,5" under a comma-decimal culture. results is copied from
         // InnerXml after this loop, so it holds the rewritten text.
         if (GlobalizeResults)
         {
            foreach (XmlNode r in msg.Results)
            {
               if (r.Attributes.GetNamedItem(UIXMLTags.TYPE_TAG) != null)
               {
                  if (r.Attributes.GetNamedItem(UIXMLTags.TYPE_TAG).Value == UIXMLTags.DOUBLE_TAG)
                  {
                     String v = r.Attributes.GetNamedItem(UIXMLTags.VALUE_TAG).Value;
                     v = Convert.ToString(Double.Parse(v, CultureInfo.InvariantCulture),
                                          CultureInfo.CurrentCulture);
                     r.Attributes.GetNamedItem(UIXMLTags.VALUE_TAG).Value = v;
                  }
               }
            }
         }

         string results = msg.Results.InnerXml;
         _jobResultString = results;
         // Success is decided by a substring match on the summary text, not by a status flag.
         if (summary.Contains("Success"))
         {
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
         }
         else
         {
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
         }

         Log("Job: " + jobName + ", Summary: " + summary);
         if (results.Length > 0)
         {
            // The wrapped text goes only to the log and the client callbacks. _jobResultString
            // keeps the unwrapped inner XML.
            if (!results.Contains("<Results>"))
            {
               results = "<Results>" + results + "</Results>";
            }
            Log("Results: " + results);
         }

         // The waiting caller is released before the callbacks run. Callbacks run on the thread
         // that delivered the message, and a throwing handler is logged so the second callback
         // still runs.
         _gotReply = true;

         // This could be generalized to handle other message results in the future, but currently the only message that
         // readily supports this is the RunJobReplyMsg.
         if (msg.ResultsIncluded)
         {
            if (VisionTaskEvent != null)
            {
               try
               {
                  VisionTaskEvent(jobName, summary, results);
               }
               catch (System.Exception ex)
               {
                  Log("Error occured calling client event handler. Exception: " + ex +
                      "Contents of (RunJobReplyMsg) message:\n" +
                      messageData);
               }
            }

            if (VisionTaskEventEx != null)
            {
               try
               {
                  VisionTaskEventEx(jobName, summary, results, attach);
               }
               catch (System.Exception ex)
               {
                  Log("Error occured calling client event handler. Exception: " + ex +
                      "Contents of (RunJobReplyMsg) message:\n" +
                      messageData);
               }
            }
         }
      }

      static void HandleLoadJobReplyMsg(string messageData, byte[] attachmentData)
      {
         LoadJobReplyMsg msg = new LoadJobReplyMsg();
         msg.Unpack(ref messageData, ref  attachmentData);

         if (_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_LOAD)
         {
            return;
         }

         string summary = msg.Summary;
         string jobName = msg.JobName;
         string results = msg.CommandList.InnerXml;
         if (msg.Success)
         {
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
         }
         else
         {
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
         }

         Log("Load Job: " + jobName + ", Summary: " + summary);
         if (results.Length > 0)
         {
            Log("Load Results: " + results);
         }

         _jobResultString = results;
         _gotReply = true;
      }

      static void HandleLoadGetImageReplyMsg(string messageData, byte[] attachmentData)
      {
         LoadGetImageReplyMsg msg = new LoadGetImageReplyMsg();
         msg.Unpack(ref messageData, ref  attachmentData);

         if (_currentMode != SOLLAREN_MODE.MODE_WAITING_ON_LOAD)
         {
            return;
         }

         string summary = msg.Summary;
         string jobName = msg.JobName;
         string results = msg.CommandList.InnerXml;
         if (msg.Success)
         {
            // On failure the new name is cleared, but LoadGetImageTask does not copy it out then,
            // so the caller's newJobName keeps its input value.
            _newJobName = msg.NewJobName;
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_SUCCESS;
         }
         else
         {
            _newJobName = "";
            _jobResult = SOLLAREN_VISION_TASK_RESULTS.SOLLAREN_VISION_FAILED;
         }

         Log("Load Job: " + jobName + ", Summary: " + summary);
         if (results.Length > 0)
         {
            Log("Load Results: " + results);
         }

         _jobResultString = results;
         _gotReply = true;
      }

      //////////////////////////////////////////////////////////
      // private functions

      static bool ConnectToInterface(int timeoutMs)
      {
         // Clears any leftover operation timer so a timeout from an earlier call cannot fire
         // during the connect.
         TimeOutManager.Reset();
         Log("Connecting to Network Interface: " + timeoutMs);

         // Specify the maximum amount of time (100 ms) to wait between connect attempts.
         var timeout = TimeSpan.FromMilliseconds(100);

         // Initialize the ending time for comparison purposes
         long endingTime = DateTime.Now.Ticks / 10000 + timeoutMs;

         // Open is retried every 100 ms until it succeeds or timeoutMs has passed. A slow Open
         // call can push the total past timeoutMs, because time is only checked after each sleep.
         while (!_networkIf.Open())
         {
            // Pause for a bit
            Thread.Sleep(timeout);

            // Compare the time again and escape the loop if timed out
            if (DateTime.Now.Ticks / 10000 > endingTime)
            {
               Log("Failed to connect");
               ReasonForFailure = "Failed to connect";
               return false;
            }
         }

         Log("Connected");

         Log("Registering for messages");
         // Handlers are registered only after a successful Open.
         _networkIf.RegisterForMessage(UIMessageIDs.LOAD_JOB_REPLY_MSG_ID, HandleLoadJobReplyMsg);
         _networkIf.RegisterForMessage(UIMessageIDs.LOAD_GET_IMAGE_REPLY_MSG_ID, HandleLoadGetImageReplyMsg);
         _networkIf.RegisterForMessage(UIMessageIDs.RUN_JOB_REPLY_MSG_ID, HandleRunJobReplyMsg);
         _networkIf.RegisterForMessage(UIMessageIDs.JOB_LIST_REPLY_MSG_ID, HandleJobListReplyMsg);
         _networkIf.RegisterForMessage(UIMessageIDs.SYSTEM_STATUS_REPLY_MSG_ID, HandleEngineStatusReplyMsg);
         _networkIf.RegisterForMessage(UIMessageIDs.QUICK_CAMERA_CAL_REPLY_MSG_ID, HandleQuickCameraCalibrationReplyMsg);

         return true;
      }

      static string FindInstallDirectory()
      {
         // Default value if not found
         string installDirectory = "";

         // Look for key holding installed localtion path
         string RegKey = "Software\\SOLSALIX Systems Engineering\\SCANalign";
         RegistryKey key = Registry.LocalMachine.OpenSubKey(RegKey);
         // The 32-bit registry view is read first, then the Wow6432Node path. If neither key
         // exists, or InstallPath is missing, an empty string is returned and StartEngine treats
         // the engine as not installed locally.
         if (key == null)
         {
            // If the 32-bit version isn't installed, try the 64-bit version
            RegKey = "Software\\Wow6432Node\\SOLSALIX Systems Engineering\\SCANalign";
            key = Registry.LocalMachine.OpenSubKey(RegKey);
         }

         using (key)
         {
            if (key != null)
            {
               if (key.GetValue("InstallPath") != null)
               {
                  installDirectory = key.GetValue("InstallPath").ToString();
               }
            }
         }

         return installDirectory;
      }

      static void Log(String msg)
      {
         try
         {
            // Logging never throws to the caller. A logger failure is swallowed so it cannot break
            // a vision request.
            if (LogClientInterface)
            {
               Logger.Log(msg);
            }
         }
         catch (System.Exception)
         {
         }
      }

      static void WaitForReply()
      {
         // Blocks the calling thread, polling every 50 ms, until a reply handler sets _gotReply,
         // OperationTimedOutEvent sets _timedout, or ConnectionWasLost sets _droppedconnection.
         // Any of the three ends the wait; callers then read _jobResult to tell which case
         // happened.
         while (!_gotReply && !_timedout && !_droppedconnection)
         {
            Thread.Sleep(TimeSpan.FromMilliseconds(50));
         }
         // Only _timedout is cleared here. _gotReply is cleared by each caller before sending, and
         // _droppedconnection only by ConnectToEngine, so after a drop every later wait returns at
         // once until a reconnect.
         _timedout = false;
      }

      //////////////////////////////////////////////////////////
      // properties

      public static EventHandler ConnectionToEngineWasLostEvent
      {
         get { return _connectionToEngineWasLostEvent; }
         set { _connectionToEngineWasLostEvent = value; }
      }

      public static SOLLAREN_VISION_TASK_RESULT_EVENT VisionTaskEvent
      {
         get { return _visionTaskEvent; }
         set { _visionTaskEvent = value; }
      }

      public static SOLLAREN_VISION_TASK_RESULT_EVENT_EX VisionTaskEventEx
      {
         get { return _visionTaskEventEx; }
         set { _visionTaskEventEx = value; }
      }

      public static SOLLAREN_VISION_ANGLE_UNIT AngleUnits
      {
         get { return _angleUnits; }
         set { _angleUnits = value; }
      }

      public static SOLLAREN_VISION_DISTANCE_UNIT DistanceUnits
      {
         get { return _distanceUnits; }
         set { _distanceUnits = value; }
      }

      public static string EngineDirectory
      {
         get { return _engineDirectory; }
         set { _engineDirectory = value; }
      }

      public static bool GlobalizeResults
      {
         get { return _globalizeResults; }
         set { _globalizeResults = value; }
      }

      public static string HostAddress
      {
         get { return _hostAddress; }
         set { _hostAddress = value; }
      }

      public static bool LogClientInterface
      {
         get { return _logClientInterface; }
         set
         {
            _logClientInterface = value;
            // The default path is chosen only the first time logging is turned on and no path is
            // set yet. An explicit LogFilePath is kept.
            if (_logClientInterface && _logFilePath.Length == 0)
            {
               string installDirectory = FindInstallDirectory();
               if (installDirectory.Length == 0)
               {
                  installDirectory = ".\\";
               }
               else
               {
                  installDirectory = installDirectory + "\\Logs\\";
               }
               // Produces a doubled separator, for example C:\X\Logs\\TeldaTix.log or
               // .\\\TeldaTix.log, which Windows path handling tolerates.
               LogFilePath = installDirectory + "\\TeldaTix.log";
            }
         }
      }

      public static string LogFilePath
      {
         get { return _logFilePath; }
         set
         {
            _logFilePath = value;
            Logger.LogFileName = value;
         }
      }

      public static int PortNumber
      {
         get { return _portNumber; }
         set
         {
            // The port is locked once this library has launched the engine process. Changes are
            // silently ignored until ShutdownEngine clears _engineStarted.
            if (!_engineStarted)
            {
               _portNumber = value;
            }
         }
      }

      public static string ReasonForFailure
      {
         get { return _reasonForFailure; }
         set { _reasonForFailure = value; }
      }

      public static bool Restricted
      {
         get { return _restricted; }
         set { _restricted = value; }
      }

      public static bool StartMinimized
      {
         get { return _startMinimized; }
         set { _startMinimized = value; }
      }

      public static int TimeOutPeriod
      {
         get { return _timeOutPeriod; }
         // Values below 1000 ms are ignored and the previous period is kept, so the period never
         // drops under one second.
         set { if (value >= 1000) _timeOutPeriod = value; }
      }
   }
}
