using System;
using System.Runtime.InteropServices;

namespace MelsaNo
{
    /// <summary>
    /// Interface to be used to communicate with the remote control module
    /// using COM or .NET technologies or can be imported as a special
    /// type library into MATLAB
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILDRemoteControl
    {
        #region Connection methods

        ///<summary>
        ///Connect this API to the remote control module of SAMLight.
        ///Remote control mode must be enabled in the device options dialog
        ///of SAMLight when using LAN connections.
        ///</summary>
        ///<param name="ipAdr">The IP address of the computer the SAMLight software is running on.</param>
        ///<param name="Port">The TCP port configured in the SAMLight software (default 35600).</param>
        int OpenConnection(ref byte[] ipAdr, int Port);

        ///<summary>
        ///Close the connection to the remote control module.
        ///This must be called to free network resources.
        ///</summary>
        int CloseConnection();

        ///<summary>
        ///Request the version of the connected SAMLight software.
        ///</summary>
        string GetVersion();

        #endregion

        #region State methods

        ///<summary>
        ///Request the device state of the connected SAMLight software.
        ///</summary>
        ///<return>
        ///State as bit flags:
        ///0: Busy
        ///1: Default
        ///2: Error
        ///3: Loaded
        ///4: Laser on
        ///10: remote mode
        ///28: Library released (USB only)
        ///</return>
        uint GetState();

        ///<summary>
        ///Request the device state of the connected SAMLight software.
        ///</summary>
        ///<return>
        ///State as bit flags:
        ///0: Busy
        ///1: Default
        ///2: Error
        ///3: Loaded
        ///4: Laser on
        ///10: remote mode
        ///28: Library released (USB only)
        ///</return>
        int GetStateAsInt();

        ///<summary>
        ///Turns the remote mode of the sooftware on or off.
        ///<remarks>
        ///This command is needed to gain control during runtime ... but not usually during setup time.
        ///</remarks>
        ///</summary>
        int SwitchRemoteMode(bool on);

        #endregion

        #region Job methods

        ///<summary>
        ///Load a job file from disk.
        ///<remarks>
        ///This command waits until loading is complete before returning.
        ///</remarks>
        ///</summary>
        ///<param name="jobname">Filename of the job to be loaded. Maybe with path or only the filename in the current SAMLight directory.</param>
        ///<param name="saveOld">Indicates whether automatic saving should be enabled (useful in remote control mode).</param>
        int OpenJob(string jobname, bool saveOld);

        ///<summary>
        ///Load a job file from disk.
        ///<remarks>
        ///This command returns before loading is complete -> asynchronous.
        ///A manual WaitForStateChange() and LastRetVal() must be done to ensure API consistency!!!
        ///</remarks>
        ///</summary>
        ///<param name="jobname">Filename of the job to be loaded. Maybe with path or only the filename in the current SAMLight directory.</param>
        ///<param name="saveOld">Indicates whether automatic saving should be enabled (useful in remote control mode).</param>
        int OpenJobNoWait(string jobname, bool saveOld);

        ///<summary>
        ///Save a job file from disk.
        ///</summary>
        ///<param name="jobname">Filename of the job to be saved. Maybe with path or only the filename in the current SAMLight directory.</param>
        ///<param name="overwrite">Automatically overwrite existing job files of same name without warning.</param>
        int SaveJob(string jobname, bool overwrite);

        #endregion

        #region Laser methods

        ///<summary>
        ///Turns the laser only on or off.
        ///</summary>
        int SwitchLaser(bool on);

        ///<summary>
        ///Selects a part from the currently loaded job file.
        ///If the Nameshift was removed (job has only one variant) then the vendor string "-0x-1-1" is expected from the user.
        ///<remarks>
        ///If this vendor string is also not found, a None Variant is expected else a warning would be thrown.
        ///</remarks>
        ///</summary>
        ///<param name="UID">Part name understandable by the SAMLight software. This can be a number in form of a string containing the part or a name of any part from the job.</param>
        int SelectVariant(string UID);

        ///<summary>
        ///Start the marking process.
        ///</summary>
        int StartMarking();

        ///<summary>
        ///Terminates an ongoing marking process.
        ///<remarks>
        ///This should be an emergency stop only.
        ///</remarks>
        ///</summary>
        int EmergencyStop();

        #endregion

        #region Database methods

        ///<summary>
        ///Change a text object in the loaded job file.
        ///</summary>
        ///<param name="UID">Name of the object in the job file.</param>
        ///<param name="text">New string to be placed into the job.</param>
        int SetText(string UID, string text);

        ///<summary>
        ///Change a serial number in the loaded job file.
        ///<remarks>
        ///It is possible that the serial numbers are prewritten with names like "ANIMALS" or "CUBICLES".
        ///The current SAMLight software will be get to know it by UID "SERIALNO"
        ///</remarks>
        ///</summary>
        ///<param name="UID">Name of the object in the job file.</param>
        ///<param name="pValue">Integer value of the SN will change the current value in the job.</param>
        ///<param name="selection">-1 doesn't change anything.</param>
        int SetSerialNo(string UID, int pValue, int selection);

        #endregion

        #region Marking methods

        ///<summary>
        ///Change the total number of copies computed by the current SAMLight software.
        ///</summary>
        int SetTotalExecutions(int executions);

        ///<summary>
        ///Retrieve the count of actual carried out marking runs since last reset of the marking counter.
        ///</summary>
        ///<return>Number of actual marking runs since last reset of the marking counter.</return>
        int GetActualExecutions();

        #endregion

        #region Hardware methods

        ///<summary>
        ///Sets a GPIO output pin on the currently active device.
        ///</summary>
        ///<param name="connector">Specifies GPIO connector number (default = 1).</param>
        ///<param name="mask">Bit mask used to define masked output pins.</param>
        ///<param name="value">The value loaded to the current output register between masks set to 1 and the pin is toggled.</param>
        int SetOutputPins(int connector, uint mask, uint value);

        ///<summary>
        ///Sets a GPIO output pin on the currently active device.
        ///</summary>
        ///<param name="connector">Specifies GPIO connector number (default = 1).</param>
        ///<param name="mask">Bit mask used to define masked output pins.</param>
        ///<param name="value">The value loaded to the current output register between masks set to 1 and the pin is toggled.</param>
        int SetOutputPinsByInt(int connector, int mask, int value);

        ///<summary>
        ///Sets a linear shift and rotation of the currently loaded part.
        ///</summary>
        ///<param name="xshift">Shift in mm in horizontal direction.</param>
        ///<param name="yshift">Shift in mm in vertical direction.</param>
        ///<param name="rotation">Counter clockwise Rotation in degree.</param>
        int SetTransformation(double xshift, double yshift, double rotation);

        ///<summary>
        ///Sets a linear shift and rotation of the currently loaded part on the active scanning head.
        ///</summary>
        ///<param name="xshift">Shift in mm in horizontal direction.</param>
        ///<param name="yshift">Shift in mm in vertical direction.</param>
        ///<param name="rotation">Counter clockwise Rotation in degree.</param>
        int SetTransformationEx(double xshift, double yshift, double rotation, int ScanHead);

        ///<summary>
        ///Turns the automatic mode of the currently loaded job file on or off.
        ///This method WaitForStateChange().
        ///</summary>
        int SwitchAutomaticMode(bool on);

        ///<summary>
        ///Turns the automatic mode of the currently loaded job file on.
        ///This method does NOT WaitForStateChange()!!!
        ///<remarks>
        ///This method is to be used together with an external Trigger!
        ///YOU have to WaitForStateChange() manually!!
        ///</remarks>
        ///</summary>
        int SwitchAutomaticModeOnNoWait();

        ///<summary>
        ///Retrieves the current state all input pins.
        ///<remarks>
        ///This informatin is only available if pins 1 and 4 are configured as
        ///input pins and each has a bit height of 16. This method does not work 
        ///with a road imager configuration.
        ///</remarks>
        ///</summary>
        uint GetInputPins(int connector);

        ///<summary>
        ///Retrieves the current state all input pins.
        ///<remarks>
        ///This information is only available if pins 1 and 4 are configured as
        ///input pins and each has a bit height of 16. This method does not work 
        ///with a road imager configuration.
        ///</remarks>
        ///</summary>
        int GetInputPinsAsInt(int connector);

        /// <summary>
        /// Takes x, y and z positions as doubles, unlike SetTransformation, which takes only a
        /// planar shift and rotation. The return value is an int code and not the resulting
        /// position, so check it like the other commands before assuming the scanner moved.
        /// </summary>
        int SetScannerPosition(double xpos, double ypos, double zpos);

        ///<summary>
        ///Change the current configuration.
        ///</summary>
        ///<param name="configName">The new configuration name.</param>
        int ChangeConfiguration(string configName);

        ///<summary>
        ///Sets the global transformation matrix for the coordinate transformation.
        ///<remarks>
        ///M11 = M12 = M21 = M22 = 1  -->  ignore Matrix
        ///</remarks>
        ///</summary>
        int SetGlobalTransformationMatrix(double M11, double M12, double M21, double M22, int permanent);

        ///<summary>
        ///Activates a multihead system or sets the default marking head for a multiplexer configuration.
        ///</summary>
        ///<param name="selectedhead">
        ///For multihead systems can be in range from 0 to (number of heads - 1)
        ///For multiplexer systems the value is encoded bit wise with following meaning
        ///bit 0: head 1
        ///bit 1: head 2
        ///bit 2-31: reserved for future use (set to 0)
        ///</param>
        int SetScanHead(int selectedhead);

        ///<summary>
        ///Change the marking paramater of the currently active datapath.
        ///</summary>
        int SetMarkingParameter(string parameterName);

        ///<summary>
        ///Import a vector graphic.
        ///</summary>
        ///<param name="filename">Filename of the graphic.</param>
        ///<param name="UID">Unique name.</param>
        ///<param name="options">Currently supported is 1, if layer-ids should be appended to layername.</param>
        int ImportVectorGraphic(string filename, double xPos, double yPos, double width, double height, string UID, int options);

        ///<summary>
        ///Import a vector graphic.
        ///</summary>
        ///<param name="filename">Filename of the graphic.</param>
        ///<param name="UID">Unique name.</param>
        ///<param name="options">Currently supported is 1, if layer-ids should be appended to layername.</param>
        int ImportVectorGraphicNoWait(string filename, double xPos, double yPos, double width, double height, string UID, int options);

        #endregion

        #region Other methods

        ///<summary>
        ///Returns the predicted time for a complete run with the currently loaded job file.
        ///</summary>
        double GetExecutionTime();

        ///<summary>
        ///Returns a string that represents all available marking parameters in the form:
        ///0,Set 1||1,Laser Power||2,Marking Speed
        ///</summary>
        string GetMarkingParameterSets();

        ///<summary>
        ///Sets the wait timeout [ms] for waiting processes in the remote control module.
        ///</summary>
        ///<param name="timeout">Timeout value in ms.</param>
        int SetTimeout(int timeout);

        ///<summary>
        ///Shows or hides the software program GUI (SAMLight).
        ///</summary>
        ///<param name="hide">1 to hide the GUI, 0 to show it.</param>
        int HideProgramGUI(int hide);

        ///<summary>
        ///Change the power scale factor of the software.
        ///</summary>
        ///<param name="factor">Floating point value between 0 (laser off completely) to 1 (use all available power).</param>
        ///<param name="permanent">1 if this power setting should be permanently written to the device. All other jobs will use this info automatically. 0 to use it only in this very job in a very run.</param>
        int SetPowerScaleFactor(double factor, int permanent);

        ///<summary>
        ///Change the marking parameter of a layer.
        ///</summary>
        ///<param name="ParameterName">Name of the marking parameter.</param>
        ///<param name="LayerName">Name of the layer (including layerID).</param>
        int SetMarkingParameterOfLayer(string ParameterName, string LayerName);

        ///<summary>
        ///Get a list of all layers.
        ///</summary>
        string GetLayerNamesOfJob();

        ///<summary>
        ///Change the state of a robot/axis.
        ///</summary>
        ///<param name="AxisName">Name of the robot.</param>
        ///<param name="CommandType">Command to execute on robot.</param>
        ///<param name="Position">Value that changes the robot. Depends on executed command.</param>
        ///<param name="RefRunType">Additional value for changing behavior of the robot.</param>
        int AxisControllerCommand(string AxisName, int CommandType, double Position, int RefRunType);

        ///<summary>
        ///Get current state of a robot/axis.
        ///Requires prior call to AcquireRTC.
        ///</summary>
        int GetAxisState(string AxisName);

        ///<summary>
        ///Inspect transmission info.
        ///</summary>
        int GetTransmissionError();

        ///<summary>
        ///Set transformation for pof files.
        ///<remarks>
        ///Can only be run if POF is set as target format.
        ///Sets all nodes to given transformation and saves them.
        ///</remarks>
        ///</summary>
        int SetPOFTransformation(double xshift, double yshift, double rotation);

        ///<summary>
        ///Sets a special transformation for the currently loaded job.
        ///<remarks>
        ///This transformation is based on the given parameters xshift,yshift,M11,M12,M21,M22.
        ///</remarks>
        ///</summary>
        int Set3DTransformation(double xshift, double yshift, double zshift, double M11, double M12, double M21, double M22);

        ///<summary>
        ///Sets a special transformation for the currently loaded job for a system with two scanning heads.
        ///<remarks>
        ///This transformation is based on the given parameters xshift,yshift,M11,M12,M21,M22 for each head.
        ///</remarks>
        ///</summary>
        int Set2ScanHeadTransformation(double xshift1, double yshift1, double M11_1, double M12_1, double M21_1, double M22_1, double xshift2, double yshift2, double M11_2, double M12_2, double M21_2, double M22_2);

        ///<summary>
        ///Switch RTC TypeSwitch RTC Type, 0 = RTC6, 2 = Scanlab-Demo-RTC6 (skipped 1 due to compatibility).
        ///<remarks>
        ///This command should only be used for debugging purposese.
        ///</remarks>
        ///</summary>
        int SelectRTCCard(int CardType, int SerialNr);

        ///<summary>
        ///Convert vector into points.
        ///<remarks>
        ///MarkingTime -> Marking time in milliseconds per part with equal distances. -1: Find minimum depending on power and speed.
        ///EqualDistance -> true: consider equidistance for conversion (might be very time consuming depending on point distance)
        ///</remarks>
        ///</summary>
        int ConvertVectorToPoints(string UID, double Distance, int MarkingTime, bool EqualDistance);

        ///<summary>
        ///Laserbeam (one shot 100ms).
        ///<remarks>
        ///Switch laser beam To "focus" the laser onto the target.
        ///</remarks>
        ///</summary>
        int SwitchLaserBeam(double Power, double Frequency, int PulseLength, double OnTime);

        ///<summary>
        ///Overload for compatibility with buggy MATLAB variable recognition despite appended dot.
        ///</summary>
        int SwitchLaserBeam(double Power, double Frequency, double PulseLength, double OnTime);

        ///<summary>
        ///Detach RTC.
        ///</summary>
        int ReleaseRTC();

        ///<summary>
        ///Reattach RTC.
        ///</summary>
        int AcquireRTC();

        ///<summary>
        ///Head parameter request.
        ///<remarks>
        ///Selection: 0 = LongTermTemperatureChange; 1 = ShortTermTemperatureChange
        ///</remarks>
        ///</summary>
        int RequestHeadParameter(int HeadNr, int Selection, ref double par1, ref double par2);

        ///<summary>
        ///Replace a single parameter within a markingset with a given value.
        /// </summary>
        int ReplaceSpecificParameter(string UID, int ParameterID, double Value, string ParameterSetName);

        ///<summary>
        ///Import STL files.
        ///<remarks>
        ///Slices the given stl file into 2D slices for marking. Offset units are mm and degree.
        ///digOut and digIn determine GPIO usage. If not used write -1.
        ///options do not have any effect yet.
        ///</remarks>
        ///</summary>
        int SliceSTLFile(string filename, double length, double width, double height, double xCenterPos, double yCenterPos, double zBasePos, double slices, int options, double angleOffset, int digOut, int digIn);

        ///<summary>
        ///Change the MarkingCount for a given layer.
        ///</summary>
        int SetMarkingCount(string UID, int MarkingCount);

        /// <summary>
        /// Set a timeout for marking. If marking takes longer an error code is returned and the job is cancelled.
        /// </summary>
        int SetExecutionTimeout(int timeout);

        /// <summary>
        /// Sets a node by node transformation.
        /// </summary>
        /// <param name="ID">ID of the Node</param>
        /// <param name="xshift">number of shifts along the x-axis</param>
        /// <param name="yshift">number of shifts along the y-axis</param>
        /// <param name="rotation">rotation in degrees</param>
        int SetControlNodesTransformation(int[] ID, double[] xshift, double[] yshift, double[] rotation);

        /// <summary>
        /// Applies filling to a given UID (GUID or Layername) from the job.
        /// fill:   0 - no filling
        ///         1 - raster filling with laser on
        ///         2 - closed outline filling
        ///         3 - raster filling with laser off (testmode)
        /// </summary>
        int ApplyFilling(string UID, int fill);

        /// <summary>
        /// Uses the same fill codes as ApplyFilling: 0 none, 1 raster with laser on, 2 closed
        /// outline, 3 raster with laser off. It carries the NoWait suffix of OpenJobNoWait, whose
        /// remarks require a manual WaitForStateChange() and LastRetVal() afterward. Handle the
        /// result here the same way before relying on the filled job.
        /// </summary>
        int ApplyFillingNoWait(string UID, int fill);

        /// <summary>
        /// Get the specific sensor values of the laser head.
        /// 
        /// Selection: parameter which should be requested
        /// HEAD_T0 
	    ///HEAD_TW1 
	    ///HEAD_TB1 
	    ///HEAD_TA1 
	    ///HEAD_TA2 
	    ///
	    ///HEAD_AD1 
	    ///HEAD_AD2 
	    ///
	    ///HEAD_SUP5 
	    ///HEAD_SUP12 
	    ///HEAD_SUP15 
	    ///LASER_POWER
        /// </summary>
        /// <param name="Selection">parameter which should be requested</param>
        /// <param name="par1">value for first parameter</param>
        /// <param name="par2">value for second parameter</param>
        /// <returns>requested values</returns>
        int GetExtendedHeadStateValue(int HeadNo, int Selection, out double par1, out double par2);
        /// <summary>
        /// The values come back in an out array created by the callee, so the caller must not
        /// pre-size it. The signature fixes no length, so read par.Length instead of assuming one
        /// entry per selection listed above. Through the dual COM interface the array crosses as a
        /// SAFEARRAY of doubles.
        /// </summary>
        int GetExtendedHeadState(int HeadNo, out double[] par);

        /// <summary>
        /// The int return and the out value are separate. Check the return code before using value,
        /// because an out parameter is still assigned on return even when the request did not
        /// succeed.
        /// </summary>
        int GetSensorValue(int HeadNo, int Selection, out double value);
        /// <summary>
        /// number and values are two independent out arrays. Nothing in the signature ties their
        /// lengths together, so confirm both lengths before pairing number[i] with values[i].
        /// </summary>
        int GetAllSensorValues(int HeadNo, out int[] number, out double[] values);

        #endregion

        #region Datastream tools

        /// <summary>
        /// The interface is declared InterfaceIsDual, so member order defines the vtable slots that
        /// early-bound COM clients compile against. Add new members after this one rather than
        /// between existing ones, or clients built against the old layout will call the wrong
        /// method.
        /// </summary>
        string GetByteStream();

        #endregion
    }
}
