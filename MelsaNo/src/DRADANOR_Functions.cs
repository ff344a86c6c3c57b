using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace MelsaNo
{
    /// <summary>
    /// The class interface is generated as a dual interface, so COM clients can bind early through
    /// the vtable or late through IDispatch. Reordering public members can therefore change the
    /// layout those clients rely on.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DRADANOR_Functions : ILDRemoteControl
    {
		#region private members
		//Error codes
		private const int TransmissionErrorNoCommunication = 1;
		private const int TransmissionErrorWrongMessage = 2;
		//State bits
		private const uint StateAutomaticMode = 32;
		private const uint StateRemoteMode = 256;
		private const uint StateReady = 512;
		private const uint StateError = 2048;
		/// <summary>
		/// This mask covers two bits: 0x400 and 0x100000. SwitchAutomaticMode_On_Sync keeps polling
		/// while either bit is set.
		/// </summary>
		private const uint StateAutomaticModeBusy = 0x100400;

		/// <summary>
		/// This is written from the TCP handler's receive event through GetAnswer, and polled by
		/// SendCommand. The value -1 means no answer has arrived yet.
		/// </summary>
		private int retVal;
        /// <summary>
        /// This is true between a successful InitializeConnection and CloseConnection. Every public
        /// call first checks either this flag or rmOn.
        /// </summary>
        private bool once;
        /// <summary>
        /// This is a cached copy of the remote-mode bit, refreshed by GetState and
        /// SwitchRemoteMode and cleared by CloseConnection. Almost every command is refused
        /// locally with 0 while it is false, without contacting the device.
        /// </summary>
        private bool rmOn;
        /// <summary>
        /// This is a cached copy of the automatic-mode bit. SetTransformation and
        /// SetTransformationEx use it to choose between command 16 and command 20.
        /// </summary>
        private bool automode;
        //Communication
        TelegramBuilder tgrBuilder;
        TCP_Handler th;
        /// <summary>
        /// This is a number of polls of m_wait_time milliseconds, not a number of milliseconds. The
        /// initial 500 therefore waits about 500 × 10 ms = 5 s until SetTimeout converts a
        /// millisecond value.
        /// </summary>
        int m_timeout = 500;
        /// <summary>
        /// This is the sleep, in milliseconds, between two checks for an answer in SendCommand. It
        /// is also the divisor SetTimeout uses.
        /// </summary>
        int m_wait_time = 10;
		/// <summary>
		/// This is the number of GetState rounds a wait loop performs before giving up. Each round
		/// is a full request and answer, each with its own m_timeout.
		/// </summary>
		int m_execution_timeout = 30000;
		int m_transmission_error;
		/// <summary>
		/// This is filled by GetVersion during OpenConnection. The version-gated commands return 0
		/// while it is empty.
		/// </summary>
		string ActVersion = "";
		/// <summary>
		/// This holds the last framed telegram sent. GetByteStream reports it, and the wait loops
		/// restore it so that their GetState polls do not hide the command itself.
		/// </summary>
		byte[] LastTelegram;
        /// <summary>
        /// This mutex is static, so it serialises SendAndReceive across all instances in the
        /// process, not only within one connection.
        /// </summary>
        static System.Threading.Mutex mut = new Mutex(); //mutex für den Sende- Empfangs Thread
        #endregion

        public DRADANOR_Functions()
        {
        }

        /// <summary>
        /// This returns the accumulated error bits and resets them, so a second call without any
        /// new failure returns 0. For example, a missing answer followed by a wrong answer gives 1
        /// | 2 = 3.
        /// </summary>
        public int GetTransmissionError()
        {
            int retVal = this.m_transmission_error;
            m_transmission_error = 0;
            return retVal;
        }

        /// <summary>
        /// This converts milliseconds into a number of polls, rounding down. For example, 250
        /// becomes 250 / 10 = 25 polls. Values below the poll interval are clamped to a single
        /// poll, and 0 is returned to signal the clamping.
        /// </summary>
        public int SetTimeout(int timeout)
        {
            if (timeout < m_wait_time)
            {
                m_timeout = 1;
                return 0;
            }
            else
            {
                m_timeout = timeout / m_wait_time;
                return 1;
            }
        }

        /// <summary>
        /// This converts milliseconds into GetState rounds by dividing by 30, not by m_wait_time.
        /// For example, 30000 becomes 1000 rounds. Values below m_wait_time are clamped to one
        /// round. The method always returns 1.
        /// </summary>
        public int SetExecutionTimeout(int timeout)
        {
            if (timeout < m_wait_time)
            {
                m_execution_timeout = 1;
            }
            else
            {
                m_execution_timeout = timeout / 30;
            }
            return 1;
        }

		#region private functions
		
		/// <summary>
		/// This is kept out of the COM interface. Each call creates a new builder and handler and
		/// subscribes GetAnswer before the handler starts, so an answer cannot arrive unobserved.
		/// </summary>
		[ComVisible(false)]
        private bool InitializeConnection(byte[] ipAdr, int Port)
        {
            this.tgrBuilder = new TelegramBuilder();
            th = new TCP_Handler();
            th.Port = Port;
            th.adr = new IPAddress(ipAdr);
            th.recEvent += new ReceiveEvent(this.GetAnswer);
			th.InitTCPHandler();
            // This is set only after the handler has started. If InitTCPHandler throws, once stays
            // false and OpenConnection can be retried.
            once = true;
            return true;
        }

        /// <summary>
        /// Stores the result of the last command execution delivered by the TCP handler.
        /// </summary>
        private void GetAnswer(int rv)
        {
            retVal = rv;
        }

        /// <summary>
        /// This is the low-level send. It frames the data, queues it for the handler thread, and
        /// busy-waits in m_wait_time steps until GetAnswer replaces the -1 sentinel or the poll
        /// budget is spent.
        /// </summary>
        private int SendCommand(byte[] data, int timeout)
        {
			byte[] block;
			int ln = data.Length;
			// AddFrame receives the length by ref, so ln may be changed by framing. Only the
			// returned block is used afterwards.
			block = TelegramBuilder.AddFrame(data, ref ln);
			LastTelegram = block;

			// The sentinel must be reset before enqueuing. Otherwise an answer to an earlier
			// command could be taken as the answer to this one.
			retVal = -1;
            lock (th.sendbuf)
                th.sendbuf.Enqueue(block);
            while ((retVal == -1) && (timeout-- > 0))
            {
                Thread.Sleep(m_wait_time);
            }
            // Only a sentinel still in place means no answer came. Then the NoCommunication bit is
            // set and 0 is returned. An answer that arrived during the final poll is returned.
            if (retVal == -1)
            {
                m_transmission_error |= TransmissionErrorNoCommunication;
                return 0;
            }
            return retVal;
        }

        #endregion

		/// <summary>
		/// This formats the last telegram as lowercase hex with a trailing space after every byte.
		/// For example, bytes 1 and 255 give "0x01 0xff ". An empty string is returned when nothing
		/// has been sent yet.
		/// </summary>
		public string GetByteStream()
		{ 
			StringWriter sw = new StringWriter();			

			if (this.LastTelegram == null || this.LastTelegram.Length == 0) return "";

			foreach(Byte b in this.LastTelegram)
			{
				sw.Write("0x{0:x2} ", b);
			}
			
			return sw.ToString();
		}

		#region public ActiveX Functions
		//--------------------------------------Connection-------------------------------------------------
		public Int32 OpenConnection(ref byte[] ipAdr, Int32 Port)
        {
            // A second call while a connection is open returns 0 and leaves the existing
            // connection unchanged. The caller must call CloseConnection first.
            if (once)
            {
                return 0;
            }
            try
            {
                InitializeConnection(ipAdr, Port);
                // The string argument is passed through unchanged to the telegram builder as part
                // of the connect command.
                byte[] block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_CONNECTION_REQUEST, "1990");

                if (block == null) return 0;
                SLAnswer tc;
                // A failed exchange forces cmd to 0, so only an answer that arrived with a
                // different command number is counted as a wrong message. The same pattern is used
                // throughout this class.
                if (SendAndReceive(out tc, block) != 1)
                {
                    tc.cmd = 0;
                }
				// GetVersion sends its own telegram, so the connect telegram is saved here and
				// restored below. GetByteStream then still shows the connect request.
				byte[] old = LastTelegram;
                if (tc.cmd == TelegramBuilder.RM_CONNECTION_REQUEST)
                {
                    // This value must be captured before GetVersion, because GetVersion's own
                    // exchange overwrites retVal.
                    int retCmd = this.retVal;
                    // This fills ActVersion, which every version-gated command checks. Those
                    // commands stay disabled if this exchange fails.
                    GetVersion();
                    LastTelegram = old;
                    return retCmd;
                }
                else if(tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_CONNECTION_REQUEST)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
                else
                    return 0;
            }
            catch
            {
                // This stops the handler loop after a failure during connecting. The once flag may
                // already be true at this point if InitializeConnection succeeded.
                th.m_go = false;
                return -1;
            }
        }

        /// <summary>
        /// Close connection to the LaserDesk.
        /// </summary>
        public Int32 CloseConnection()
        {
			byte[] block;
			SLAnswer tc;
            int rv = 0;
            // This is a no-op when no connection was opened.
            if (!once)
            {
                return 0;
            }
            if (th == null)
            {
                once = false;
                return 0;
			}
            try
            {
                block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_CONNECTION_OFF);
                if (block == null)
                    return 0;
                // The disconnect telegram is sent in a try block. The handler is stopped and
                // unsubscribed below even if the exchange fails or throws.
                rv = SendAndReceive(out tc, block);
                if (rv != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_CONNECTION_OFF)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    rv = 0;
                }
            }
            catch
            { /* do nothing */ }
            th.m_go = false;
            // This unsubscribes the handler. Without it the old handler could still write retVal
            // after a later OpenConnection.
            th.recEvent -= new ReceiveEvent(this.GetAnswer);
            once = false;
            rmOn = false;
            return rv;
        }

        /// <summary>
        /// Get version number of the LaserDesk.
        /// </summary>
        /// <returns>The version number as a string.</returns>
        public String GetVersion()
        {
			byte[] block;
			string strVersion = "";
			// This is cleared before the request, so a failed or wrong answer leaves the
			// version-gated commands disabled.
			ActVersion = "";
			if (!once)
            {
                return "";
            }
            try
            {
                block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_PROGRAM_VERSION);
                if (block == null)
                {
                    return "";
                }
                SLAnswer tc;
                if (SendAndReceive(out tc, block) == 1)
                {
					block = tc.answer;
					// The answer is decoded as UTF-16LE. Trailing NUL characters from fixed-size
					// padding are trimmed for ActVersion only. The untrimmed string is what this
					// method returns.
					strVersion = Encoding.Unicode.GetString(block);
					ActVersion = strVersion.TrimEnd('\0');
				}
				else
				{
					tc.cmd = 0;
				}
				if(tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_PROGRAM_VERSION)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return "";
				}
            }
            catch
            {
            }
            return strVersion;
        }
		/// <summary>
		/// Sends a command to laserdesk and waits for an answer
		/// </summary>
		/// <param name="ca">(out) contains on success a copy of the answer</param>
		/// <param name="data">contains the command to send</param>
		/// <returns>error code</returns>
		private int SendAndReceive(out SLAnswer ca, byte[] data)
        {
            // A default answer is prepared so that callers can read ca.cmd even when nothing was
            // received.
            ca = new SLAnswer();
            mut.WaitOne(); //warte bis Zugriff auf Tread frei
            int rv = SendCommand(data, m_timeout);
            // Only the newest queued answer is kept. Stale answers from earlier timed-out commands
            // are discarded by draining the whole queue.
            if ((rv == 1) && (th != null) && (th.cmdAnswer.Count > 0))
            {
                lock (th.cmdAnswer)
                do
                {
                    ca = th.cmdAnswer.Dequeue();
                } while (th.cmdAnswer.Count > 0);

                // An answer with command number 0 is treated as a failed exchange, even though the
                // transport reported success.
                if (ca.cmd == 0)
                {
                    rv = -1;
                }
            }
            // This must run on every path, because the mutex is shared by all instances. The code
            // between WaitOne and this call does not catch exceptions, so an exception there
            // leaves the mutex held.
            mut.ReleaseMutex(); //Zugriff auf Thread wieder freigeben
            return rv;
        }

        /// <summary>
        /// Get the state of the LaserDesk control.
        /// </summary>
        /// <remarks>The state value is autogenerated as return value, so this state value is composed of
        /// several internal states.<br/>
        /// Automode, Remotemode, Position of Jobs in list and so on.
        /// </remarks>
        /// <returns>Bit coded present state.</returns>
        public UInt32 GetState()
        {
			// This local shadows the retVal field. The field is still set as a side effect of
			// SendAndReceive.
			UInt32 retVal = 0;
			byte[] block;
			SLAnswer tc;

			if (!once)
            {
                return 0;
            }
            try
            {
                block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_PROGRAM_STATUS);
                if (block == null)
                {
                    return 0;
                }
                if (this.SendAndReceive(out tc, block) == 1)
                {
					block = tc.answer;
					// The first four bytes of the answer are read as a little-endian uint on the
					// usual x86 and x64 platforms.
					retVal = BitConverter.ToUInt32(block, 0);
                }
                else
                {
                    tc.cmd = 0;
                }
				if(tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_PROGRAM_STATUS)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					retVal = 0;
				}
            }
            catch
            { }
			// A state of 0 means failure or no connection. In that case the cached automode and
			// rmOn flags are deliberately left unchanged.
			if (retVal > 0)
			{
				automode = (retVal & StateAutomaticMode) != 0;
				rmOn = (retVal & StateRemoteMode) != 0;
			}
            return retVal;
        }

		/// <summary>
		/// This is the same bit pattern reinterpreted as signed, for COM clients without unsigned
		/// types. A value with bit 31 set comes out negative.
		/// </summary>
		public int GetStateAsInt()
		{
			return (int)this.GetState();
		}
		
		//---------------------------------Remote Mode-----------------------------------------------------
		/// <summary>
		/// Switch remote mode.
		/// </summary>
		/// <remarks>Are you doing anything unexpected, while
		/// a job is marking? Turn remote mode off!</remarks> 
		/// <param name="on">Turns remote mode on (true), or off (false</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SwitchRemoteMode(bool on)
        {
			int retVal = 0;
			if (!once)
            {
                return 0;
            }
            try
            {
				byte[] block;
				SLAnswer tc;
				int cmd;
				if (on)
				{
					cmd = TelegramBuilder.RM_MODE_REQUEST;
				}
				else
				{
					cmd = TelegramBuilder.RM_MODE_OFF;
				}
				
				block = TelegramBuilder.MakeCommand(cmd);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
				if(tc.cmd != 0 && tc.cmd != cmd)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
				if (retVal != 1)
				{
					return 0;
				}
				// This sets rmOn from the command result, without waiting for the next GetState.
				if (on)
				{
					rmOn = retVal > 0;
				}
				else
				{
					// Because only retVal == 1 reaches this point, switching off always clears
					// rmOn.
					rmOn = rmOn && (retVal == 0);
				}
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		//---------------------------------Job Management--------------------------------------------------
		/// <summary>
		/// Open a job in LaserDesk for the next marking process.
		/// </summary>
		/// <remarks>Joblist has to be named 'Standard' in LD, and also this list has to be active!</remarks> 
		/// <param name="jobname">Jobname to open, without .tmd</param>
		/// <param name="saveOld">If true, save the current active job before opening the new one</param>
		/// <returns>No error, ... see error codes...</returns> 
		public int OpenJob(String jobname, bool saveOld)
        {
            // isHigher105 selects the behaviour. On newer versions OpenJob blocks until the job is
            // loaded, while on older versions it returns after the command is acknowledged.
            if (TelegramBuilder.isHigher105)
                return OpenJob_Sync(jobname, saveOld);
            else
                return OpenJob_ASync(jobname, saveOld);
        }

        public int OpenJobNoWait(String jobname, bool saveOld)
        {
            // The non-blocking variant is offered only on newer versions. On older versions it
            // returns 0 without sending anything.
            if (TelegramBuilder.isHigher105)
                return OpenJob_ASync(jobname, saveOld);
            else
                return 0; /*error*/
        }

        /// <summary>
        /// This sends command 7 and then polls GetState until Ready or Error is set, or until
        /// m_execution_timeout rounds have passed.
        /// </summary>
        private int OpenJob_Sync(String jobname, bool saveOld)
        {
			byte[] block;
			int save;
			SLAnswer tc;
			Int32 retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				if (saveOld)
				{
					save = 1;
				}
				else
				{
					save = 0;
				}
				// The save flag is sent as 1 or 0.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_JOB_OPEN, jobname, save);
				
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
				if(tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_JOB_OPEN)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
				if (retVal != 1)
				{
					return 0;
				}
				// The saved telegram is restored after polling, so that GetByteStream shows the
				// open-job telegram rather than the last state request.
				byte[] old = LastTelegram;

				// wait for execution ready and save last telegramm
				int timeout = m_execution_timeout;
				UInt32 state;
				do
				{
					state = GetState();
					timeout--;
				}
				// The loop exits as soon as Ready or Error appears. A GetState failure returns 0,
				// which has neither bit set, so the polling continues.
				while (((state & StateReady) == 0) &&
						((state & StateError) == 0) &&
						(timeout > 0));
				LastTelegram = old;

				// The checks are made in this order: a budget spent with neither bit set first,
				// then Error (even if Ready is also set), then a missing Ready.
				if ((state & (StateReady | StateError)) == 0)
				{
					m_transmission_error |= TransmissionErrorNoCommunication;
					retVal = 0;
				}
				else if ((state & StateError) > 0)
				{
					retVal = 0;
				}
				else if ((state & StateReady) == 0)
				{
					retVal = 0;
				}
				else
				{
				retVal = 1;
            }
			}
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// This only sends command 7 and returns the acknowledgment. It does not wait for the job
        /// to be loaded.
        /// </summary>
        private int OpenJob_ASync(String jobname, bool saveOld)
        {
            byte[] block;
            int save;
            SLAnswer tc;
            Int32 retVal = 0;
            if (!rmOn)
            {
                return 0;
            }
            try
            {
                if (saveOld)
                {
                    save = 1;
                }
                else
                {
                    save = 0;
                }
                block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_JOB_OPEN, jobname, save);

                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_JOB_OPEN)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }



		/// <summary>
		/// Save the current active job to a file in the storage path.
		/// </summary>
		/// <param name="jobname">Name of the job to save. Use no extension.</param>
		/// <param name="overwrite">Is true, if the job should be overwritten.</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SaveJob(String jobname, bool overwrite)
        {
            byte[] block;
            int ow;
            SLAnswer tc;
            int retVal = 0;
            if (!rmOn)
            {
                return 0;
            }
            try
            {
				if (overwrite)
				{
					ow = 1;
				}
				else
				{
					ow = 0;
				}
				// Command 8 carries the job name and the overwrite flag as 1 or 0.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_JOB_SAVE, jobname, ow);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_JOB_SAVE)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }
		
		//--------------------------------Laser Switch------------------------------------------------
		/// <summary>
		/// Switch the laser on or off.
		/// </summary>
		/// <param name="on">Switch laser on (true), or off (false)</param>
		/// <returns>No error, ... see error codes...</returns> 
		public int SwitchLaser(bool on)
        {
			byte[] block;
			int cmd;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				if (on)
				{
					// Command 9 switches the laser on, and command 10 switches it off.
					cmd = TelegramBuilder.RM_LAS_ON;
				}
				else
				{
					cmd = TelegramBuilder.RM_LAS_OFF;
				}

				block = TelegramBuilder.MakeCommand(cmd);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != cmd)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		
		//--------------------------Text & Numberplate Control----------------------------------------
		/// <summary>
		/// Select an object for later manipulation. (Depreciated)
		/// </summary>
		/// <remarks>You have to specify an unique identifier and select the object like in LaserDesk.
		/// </remarks> 
		/// <param name="UID">Unique identifier of an object.</param>
		/// <returns>No error, ... see error codes...</returns> 
		public int SelectVariant(String UID)
        {
            byte[] block;
            SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				// The constant 3 is passed through unchanged to the builder ahead of the UID.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SELECT_VARIANT, 3, UID);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SELECT_VARIANT)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Start marking process.
        /// </summary>
        /// <returns>No error, ... see error codes...</returns>
        public int StartMarking()
        {
            byte[] block;
            SLAnswer tc;
            int retVal = 0;
            if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_START_MARKING);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_START_MARKING)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Switch off marking.
        /// </summary>
        /// <returns>No error, ... see error codes...</returns>
        public int EmergencyStop()
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_EMERGENCY_STOP);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_EMERGENCY_STOP)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Set the content of a text in LaserDesk.
        /// </summary>
        /// <param name="UID">Unique identifier of the text. Specified in LaserDesk.</param>
        /// <param name="text">The new content of the text.</param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetText(String UID, String text)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_VAR, UID, text);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_VAR)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Set a new numberplate
        /// </summary>
        /// <param name="UID">Unique identifier of the numberplate. Specified in LaserDesk.</param>
        /// <param name="pValue">The number to mark.</param>
        /// <param name="selection">
        /// <list type="bullet" >
        ///     <item>Selection property determines, how this number will be summed, after it is marked.<br/>
        ///     -2 = overwrite current value<br/>
        ///     -1 = don't count up<br/>
        ///     0  = count up by step size (LaserDesk)<br/>
        ///     1..n = count n times.</item>
        /// </list>
        /// </param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetSerialNo(String UID, Int32 pValue, Int32 selection)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				// The value and the selection mode are passed through unchanged. The meanings of
				// the selection values are listed in the summary above.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_SERIALNO, UID, pValue, selection);
				
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_SERIALNO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Specify, how often the current active job will be marked.
        /// </summary>
        /// <param name="executions">Number of markings.</param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetTotalExecutions(Int32 executions)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_PARTNO, executions);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_PARTNO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Get the number of marked objects.
        /// </summary>
        /// <returns>Number of marks done.</returns>
        public Int32 GetActualExecutions()
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_RQ_EXECUTIONNO);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                else
                {
                    // After a good exchange the answer holds the count, read like GetAxisState.
                    retVal = BitConverter.ToInt32(tc.answer, 0);
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_RQ_EXECUTIONNO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    // A wrong answer gives -10 rather than a count; a failed exchange returns its status.
                    return -10;
                }
            }
            catch
            {
                // An exception also yields -10, not 0.
                retVal = -10;
            }
            return retVal;
        }

		//-----------------------IO-Port----------------------------------------------
		/// <summary>
		/// Set digital output pins. 
		/// </summary>
		/// <param name="connector">Number of connector to use.</param>
		/// <param name="mask">Unsigned int. Bit coded Pin numbers. 1 => change settung according to output, 0 => ignore.</param>
		/// <param name="value">Unsigned int. Bit coded output signals. 1 => 5V, 0 => 0V. </param>
		/// <returns>No error, ... see error codes...</returns> 
		public int SetOutputPins(int connector, UInt32 mask, UInt32 value)
        {
            // This converts the mask and value bits into a pin string, with the lowest pin at the
            // right. For example, connector 3 with mask 1 and value 1 gives "X1", and connector 1
            // with mask 0x81 and value 0x80 gives "1XXXXXX0".
            string _out = "";
            // build a string, which represents the output state, the connectors can represent
            int nmbrOfPins = 0;
            // Connectors 1 and 2 have eight pins and connector 3 has two. Any other connector is
            // rejected before anything is sent.
            switch (connector)
            {
                case 1:
                case 2:
                    nmbrOfPins = 8;
                    break;
                case 3:
                    nmbrOfPins = 2;
                    break;
                default:
                    return 0; //error  
            }
            for (int i = 0; i < nmbrOfPins; i++)
            {
                // Bits above nmbrOfPins in the mask or value are ignored.
                if ((mask & (1 << i)) == 0)
                {
                    _out = "X" + _out;
                }
                else if ((value & (1 << i)) > 0)
                {
                    _out = "1" + _out;
                }
                else
                {
                    _out = "0" + _out;
                }
            }

            return this.SetOutputPins(connector, _out);
        }
		/// <summary>
		/// Set digital output pins. 
		/// </summary>
		/// <param name="connector">Numer of connector to use.</param>
		/// <param name="output">A string with 1, 0 and X. 1=>5V, 0=>0V, X=>ignore</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SetOutputPins(int connector, String output)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_IO, connector, output);
				if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_IO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		/// <summary>
		/// This variant is for COM clients without unsigned types. A negative int is reinterpreted
		/// bit for bit, so -1 means that all pins are masked.
		/// </summary>
		public int SetOutputPinsByInt(int connector, Int32 mask, Int32 value)
		{
			return SetOutputPins(connector, (UInt32)mask, (UInt32)value);
		}
		
		//-----------------------Image Transformation---------------------------------
		/// <summary>
		/// Set image transformation, to marking object.
		/// </summary>
		/// <remarks>Only effecrs the job which is active in list and automode. To 
		/// change image berameters of created jobs, use <see cref="SetTransformationEx"/>.  
		/// </remarks> 
		/// <param name="xshift">Unit: [mm]</param>
		/// <param name="yshift">Unit: [mm]</param>
		/// <param name="rotation">Unit: [turn]</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SetTransformation(Double xshift, Double yshift, Double rotation)
        {
			byte[] block;
			int cmd;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				// The command number depends on the cached automode flag. If that flag is stale,
				// the wrong command is sent, so GetState should be called beforehand.
				if (automode)
				{
					cmd = TelegramBuilder.RM_SET_AUTOMODE_TEMP_TRAFO;
				}
				else
				{
					cmd = TelegramBuilder.RM_SET_COORTRANSFORM;
				}
								
				block = TelegramBuilder.MakeCommand(cmd, xshift, yshift, rotation);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != cmd)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		/// <summary>
		/// Set image transformation, to marking object.
		/// </summary>
		/// <remarks>Only effects on jobs in automode. To set transformation values 
		/// while automode is not active, see <see cref="SetTransformation"/>.  
		/// </remarks> 
		/// <param name="xshift">Unit: [mm]</param>
		/// <param name="yshift">Unit: [mm]</param>
		/// <param name="rotation">Unit: [turn]</param>
		/// <param name="ScanHead">1, 2 or 3 to select the scan head to change</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SetTransformationEx(Double xshift, Double yshift, Double rotation, int ScanHead)
		{
			byte[] block;
			int cmd;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.0.7.3", ActVersion)) return 0;

			if (!rmOn || ScanHead > 3 || ScanHead < 1 ) return 0;
			try
			{
				if (automode)
				{
					cmd = TelegramBuilder.RM_SET_AUTOMODE_TEMP_TRAFO;
				}
				else
				{
					cmd = TelegramBuilder.RM_SET_COORTRANSFORM;
				}

				block = TelegramBuilder.MakeCommand(cmd, xshift, yshift, rotation, ScanHead);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != cmd)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}
		//----------------------Automatic Mode------------------------------------------
		/// <summary>
		/// Switch automatic mode.
		/// </summary>
		/// <remarks>You can only switch it on, if remote mode is active.
		/// Switch from active to off is not supported by LaserDesk.</remarks> 
		/// <param name="on">Switch automatic mode on (true), or off (false).</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SwitchAutomaticMode(bool on)
		{
			// Both switching on and switching off require remote mode according to the cached
			// flag.
			if (!this.rmOn) return 0; /*error*/

			// Only switching on waits, and only on newer versions. Switching off always uses the
			// acknowledge-only path.
			if (on && TelegramBuilder.isHigher105)
				return (SwitchAutomaticMode_On_Sync());
			else
				return (SwitchAutomaticMode_V105(on));
		}

        /// <summary>
        /// Switch automatic mode on without waiting until it is done.
        /// </summary>
        /// <remarks>This call isn't available for LaserDesk versions lower 1.5.2.9.</remarks> 
        /// <returns>No error, ... see error codes...</returns>
        public int SwitchAutomaticModeOnNoWait()
        {
            // On older versions this does not exist, and the method returns 0 without sending
            // anything.
            if (!TelegramBuilder.isHigher105)
                return 0; /*error*/

            return (SwitchAutomaticMode_V105(true));
        }

		/// <summary>
		/// Command 21 switches automatic mode on, and command 22 switches it off. The cached
		/// automode flag changes only after a successful acknowledgment, without waiting for the
		/// device to finish.
		/// </summary>
		private int SwitchAutomaticMode_V105(bool on)
		{
			byte[] block;
			SLAnswer tc;
			int cmd;
			int rv = 0;

			try
			{
				if (on)
				{
					cmd = TelegramBuilder.RM_AUTOMATIK_ON;
				}
				else
				{
					cmd = TelegramBuilder.RM_AUTOMATIK_OFF;
				}

				block = TelegramBuilder.MakeCommand(cmd);
				if (block == null)
				{
					return 0;
				}
				rv = this.SendAndReceive(out tc, block);
				if (rv != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != cmd)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
				if (rv != 1)
				{
					return 0;
				}
				if (on)
				{
					automode = true;
				}
				else
				{
					automode = false;
				}
			}
			catch
			{
				rv = 0;
            }
			return rv;
        }

        /// <summary>
        /// This sends command 21 and then polls while either busy bit in StateAutomaticModeBusy is
        /// set. The result is taken from the last state read, not from the acknowledgment.
        /// </summary>
        private int SwitchAutomaticMode_On_Sync()
        {
            byte[] block;
            SLAnswer tc;
            int cmd;
            Int32 rv = 0;
            UInt32 state;
            try
            {
                cmd = TelegramBuilder.RM_AUTOMATIK_ON;

                block = TelegramBuilder.MakeCommand(cmd);
                if (block == null)
                {
                    return 0;
                }
                rv = this.SendAndReceive(out tc, block);
                if (rv != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != cmd)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
                if (rv != 1)
                {
                    return 0;
                }

                byte[] old = LastTelegram;

                // wait for execution ready and save last telegramm
                int timeout = m_execution_timeout;
                do
                {
                    state = GetState();
                    timeout--;
                }
                // A failed GetState returns 0, which clears both busy bits, so a communication
                // failure ends the wait immediately.
                while (((state & StateAutomaticModeBusy) > 0) &&
                        (timeout > 0));
                LastTelegram = old;

                // When the budget is spent with a busy bit still set, NoCommunication is flagged,
                // but the result is still derived from the last state.
                if ((state & StateAutomaticModeBusy) > 0)
                {
                    m_transmission_error |= TransmissionErrorNoCommunication;
                }
                // The switch succeeds only if automatic mode is set and Error is clear in the
                // final state.
                automode = (((state & StateAutomaticMode) > 0)
                    && ((state & StateError) == 0));
                rv = automode ? 1 : 0; //true => switching succeeded
            }
            catch
            {
                rv = 0;
            }
            return rv;
        }

		//--------------------------Additional Axis+Laser Control for Laserdesk V1------------------------
		/// <summary>
		/// Releases the RTC output of LaserDesk.
		/// </summary>
		/// <remarks>Keep in mind, that the RTC will be used by LaserDesk afterwards. If you want to mark by your 
		/// own, release it.</remarks> 
		/// <returns>No error, ... see error codes...</returns>
		public int ReleaseRTC()
        {
			byte[] block;
			SLAnswer tc;
            int cmd;
			int rv = 0;
			if (!this.rmOn)
            {
                return 0;
            }
            try
            {
				cmd = TelegramBuilder.RM_RQ_RELEASE_RTC;
				block = TelegramBuilder.MakeCommand(cmd);
                if (block == null)
                {
                    return 0;
                }
                // SendAndReceive takes the shared mutex and keeps only the newest answer.
                rv = this.SendAndReceive(out tc, block);

                // The answer must both be acknowledged and echo command 23. Otherwise 0 is
                // returned without any transmission error bit being set.
                if ((rv != 1) || (tc.cmd != cmd))
                {
                    return 0; //error
                }
            }
            catch
            {
                rv = 0;
            }
            return rv;
        }
		/// <summary>
		/// Acquires the RTC output of LaserDesk.
		/// </summary>
		/// <remarks>You can use the RTC output of LaserDesk now.</remarks> 
		/// <returns>No error, ... see error codes...</returns>
		public int AcquireRTC()
        {
			byte[] block;
			SLAnswer tc;
			int cmd;
			int rv = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				cmd = TelegramBuilder.RM_RQ_ACQUIRE_RTC;
				block = TelegramBuilder.MakeCommand(cmd);
                if (block == null)
                {
                    return 0;
                }
                // The same path as ReleaseRTC: SendAndReceive, which keeps the newest answer.
                rv = this.SendAndReceive(out tc, block);

                // This requires both the acknowledgment and an echo of command 24.
                if ((rv != 1) || (tc.cmd != cmd))
                {
                    return 0; //error
                }
            }
            catch
            {
                rv = 0;
            }
            return rv;
        }

		//--------------------Input Pins--------------------------------------
		/// <summary>
		/// Get state of input pins.
		/// </summary>
		/// <param name="connector">Number of connector to use.</param>
		/// <returns>The current input signals. Bit coded, update every second.</returns>
		public UInt32 GetInputPins(int connector)
        {
			byte[] block;
			SLAnswer tc;
			UInt32 value = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_IO, connector);

                if (block == null)
                {
                    return 0;
                }
                Int32 ret = this.SendAndReceive(out tc, block);
				// The answer is decoded before the result is checked. If the exchange failed, the
				// default answer is decoded, and any exception falls into the catch block, which
				// returns 0.
				value = BitConverter.ToUInt32(tc.answer, 0);

                if (ret != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_IO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                value = 0;
            }
            return value;
        }

		/// <summary>
		/// This is the same bit pattern reinterpreted as signed for COM clients.
		/// </summary>
		public int GetInputPinsAsInt(int connector)
		{
			return (int)this.GetInputPins(connector);
		}

		/// <summary>
		/// Set the scanner position.
		/// </summary>
		/// <remarks>You can only do this if remote mode is active (and automode is off).
		/// </remarks> 
		/// <param name="xpos">Unit: [mm]</param> 
		/// <param name="ypos">Unit: [mm]</param> 
		/// <param name="zpos">Unit: [mm]</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SetScannerPosition(Double xpos, Double ypos, Double zpos)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_POS, xpos, ypos, zpos);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_POS)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		/// <summary>
		/// Change the system configuration in LaserDesk
		/// </summary>
		/// <param name="configName">System Configuration to switch to</param>
		/// <returns></returns>
		public int ChangeConfiguration(String configName)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_CHANGE_CONFIG, configName);
				if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_CHANGE_CONFIG)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		/// <summary>
		/// Set the transformation matrix, that is used for all marking operations.
		/// </summary>
		/// <param name="M11">Matrix element (1st row, 1st column)</param>
		/// <param name="M12">Matrix element (1st row, 2nd column)</param>
		/// <param name="M21">Matrix element (2nd row, 1st column)</param>
		/// <param name="M22">Matrix element (2nd row, 2nd column)</param>
		/// <param name="permanent">1: Globals at job changes will not be overwritten. 0: Next job change will called reset.</param>
		/// <returns></returns>
		public int SetGlobalTransformationMatrix(Double M11, Double M12, Double M21, Double M22, int permanent)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_GLOBAL_TRAFO, M11, M12, M21, M22, permanent);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_GLOBAL_TRAFO)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

		/// <summary>
		/// Allows to set the scan head in LaserDesk
		/// </summary>
		/// <param name="selectedhead">Attention: 0 = load scan head parameters, 1 = select scan head 1 , 2 = selext head 2</param>
		public int SetScanHead(int selectedhead)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_ACT_SCANHEAD, selectedhead);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_ACT_SCANHEAD)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

        /// <summary>
        /// Allows to set the marking parameter for all entities in the job
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.7.2.1.</remarks> 
        /// <param name="parameterName">Name of the parameter set which should be used for all entities in the job.</param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetMarkingParameter(String parameterName)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			// The version gate compares against ActVersion. Before a successful OpenConnection the
			// string is empty and the call returns 0.
			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.0.8.1", ActVersion)) return 0;

			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_CHANGE_MARKING_PARAMETER, parameterName);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_CHANGE_MARKING_PARAMETER)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }
		/// <summary>
		/// Imports a vector graphic 
		/// </summary>
		/// <param name="filename">Name and path of the graphic</param>
		/// <param name="xPos">in Millimeter</param>
		/// <param name="yPos">in Millimeter</param>
		/// <param name="width">in Millimeter</param>
		/// <param name="height">in Millimeter</param>
		/// <param name="UID">Unique Id the vector graphic will get. If empty a Name will be generated automatically (if this is possible)</param>
		/// <param name="options">integer value, bits 0-15 defines the handling for text elements: 0=import as text object, 1=import as vector graphic</param>
		/// <remarks>This function will not be available for LaserDesk versions lower 1.8.1.0.</remarks>
		/// <returns>No error or error codes</returns>
		public int ImportVectorGraphic(string filename, double xPos, double yPos, double width, double height, string UID, int options)
		{
			byte[] block;
			SLAnswer tc;
			UInt32 state;
			Int32 retVal = 0;
			// The version gate runs first and rmOn second. Both reject the call locally with 0.
			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.0.8.2", ActVersion)) return 0;
			if (!rmOn)
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_IMPORT_VECTOR_GRAPHIC, filename, xPos, yPos, width, height, UID, options);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_IMPORT_VECTOR_GRAPHIC)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
				if (retVal != 1)
				{
					return 0;
				}

				// The state polling starts only after the import was acknowledged.
				byte[] old = LastTelegram;

				// wait for execution ready and save last telegramm
				int timeout = m_execution_timeout;
				do
				{
					state = GetState();
					timeout--;
				}
				// This uses the same Ready/Error wait as OpenJob_Sync, and a failed state read
				// keeps the loop running.
				while (((state & StateReady) == 0) &&
						((state & StateError) == 0) &&
						(timeout > 0));
				LastTelegram = old;

				if ((state & (StateReady | StateError)) == 0)
				{
					m_transmission_error |= TransmissionErrorNoCommunication;
					retVal = 0;
				}
				else if ((state & StateError) > 0)
				{
					retVal = 0;
				}
				else if ((state & StateReady) == 0)
				{
					retVal = 0;
				}
				else
				{
					retVal = 1;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

		/// <summary>
		/// Imports a vector graphic 
		/// </summary>
		/// <param name="filename">Name and path of the graphic</param>
		/// <param name="xPos">in Millimeter</param>
		/// <param name="yPos">in Millimeter</param>
		/// <param name="width">in Millimeter</param>
		/// <param name="height">in Millimeter</param>
		/// <param name="UID">Unique Id the vector graphic will get. If empty a Name will be generated automatically (if this is possible)</param>
		/// <param name="options">integer value, bits 0-15 defines the handling for text elements: 0=import as text object, 1=import as vector graphic</param>
		/// <remarks>This function will not be available for LaserDesk versions lower 1.8.1.0.</remarks>
		/// <returns>No error or error codes</returns>
		public int ImportVectorGraphicNoWait(string filename, double xPos, double yPos, double width, double height, string UID, int options)
		{
			byte[] block;
			SLAnswer tc;
			Int32 retVal = 0;
			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.0.8.2", ActVersion)) return 0;
			if (!rmOn)
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_IMPORT_VECTOR_GRAPHIC, filename, xPos, yPos, width, height, UID, options);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_IMPORT_VECTOR_GRAPHIC)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

        /// <summary>
        /// Returns the time in seconds which the current job needed for the last marking until mark on fly feature has been deactivated.
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.1.0.</remarks> 
        /// <returns>Execution time in between 0 and system limits in seconds.</returns>
        public Double GetExecutionTime()
        {
			byte[] block;
			SLAnswer tc;
			Double retVal = 0;
			if (!rmOn)
            {
                return retVal;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_MARKING_TIME);
                if (block == null)
                {
                    return retVal;
                }
                Int32 ret = this.SendAndReceive(out tc, block);
				// The answer is decoded as a double before the result is checked. An exception
				// from a short or missing answer gives -1.
				retVal = BitConverter.ToDouble(tc.answer, 0);
                if (ret != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_MARKING_TIME)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    // The value -1 signals an error, because a valid execution time is never
                    // negative.
                    return -1;
                }
            }
            catch
            {
                retVal = -1;
            }
            return retVal;
        }

        /// <summary>
        /// Returns a string with a ';' separated list of all available marking parameters in LaserDesk.
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.1.2</remarks> 
        /// <returns>String with a ';' separated listof all marking parameters. Name and parameters will be separated by 3 different separators: ',', '|' and ':'.<br>
        /// Syntax: 'PARAMETERSETNAME, GROUPID | ID1: VALUE1 | ID2: VALUE2 | ID3:VALUE3 ; PARAMETERSETNAME, GROUPID | ID1: VALUE1 | ID2: VALUE2 | ID3:VALUE3 ...'<br>
        /// Example: "ParameterSet1,230 | 0: 200 | 1: 6 | 2: 250 | 3:25000 | 4:1 | 5:0.02 | 6:4.95 | 7:0.1 | 14:30 | 15:150 | 16:1 | 25:45600 | 26:20 | 27:0.01 | 28:0.01 | 29:0 | 30:0.02 | 31:0 | 33:0.5 | 41:120 | 50:0.02 | 51:5 | 52:0.02 | 53:0" </br>
        /// For more information about IDs and it's values, see telegram documentation.
        /// </returns>
        public String GetMarkingParameterSets()
        {
			byte[] block;
			string strParameterSets = "";
			if (!once)
            {
                return "";
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_MARKING_PARAM_SET);
                if (block == null)
                {
                    return "";
                }
                SLAnswer tc;
                if (SendAndReceive(out tc, block) == 1)
                {
					block = tc.answer;
					// The answer is decoded as UTF-16LE and trailing NUL padding is removed.
					strParameterSets = Encoding.Unicode.GetString(block);
					strParameterSets = strParameterSets.TrimEnd('\0');
				}
				else
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_MARKING_PARAM_SET)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return "";
				}
			}
			catch
			{
			}
			return strParameterSets;
        }
        /// <summary>
        /// If the LaserDesk main window is visible and this function is called, the LaserDesk will hide the last active windows.
        /// It is recommended to use this function before a user password form is shown, to prevent illegal changes inside of
        /// the program.
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.1.4</remarks> 
        /// <returns>No error, ... see error codes...</returns>
        public int HideProgramGUI(int hide)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				// Any positive value is sent as 1, and zero or a negative value as 0.
				if (hide > 0)
				{
					hide = 1;
				}
				else { hide = 0; }

				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_HIDE_PROGRAM_GUI, hide);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_HIDE_PROGRAM_GUI)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Changes the power scale factor of the LaserDesk for the current marking operation.
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.2.3</remarks> 
        /// <param name="factor">0-1</param>
        /// <param name="permanent">if true, the factor will be keeped over job changes, false else.</param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetPowerScaleFactor(Double factor, int permanent)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				// The factor and the permanent flag are passed through unchanged. No range check
				// is made here.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_POWER_SCALING, factor, permanent);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_POWER_SCALING)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Allows to set the marking parameter for a couple of entities in the job which themselves are groupd by LayerName
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.2.6.</remarks> 
        /// <param name="ParameterName">Name of the parameter set which should be used for entities of the LayerName in the job.</param>
        /// <param name="LayerName">Name of the layer.</param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetMarkingParameterOfLayer(String ParameterName, String LayerName)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.2.0.6", ActVersion)) return 0;
			
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_MARKING_PARAMETER_SET, ParameterName, LayerName);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_MARKING_PARAMETER_SET)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Allows to get a list of name of the layers of the current job. 
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.2.6. The return value can be splitted by the ';' symbol.
        /// At least one name will be returned (default layer). The LayerNames should be in the Syntax: LayerName or LayerName; if multiple layers are available.</remarks> 
        /// <returns>List of Layer Names of the current job</returns>
        public String GetLayerNamesOfJob()
        {
			byte[] block;
			string strLayerNames = "";
			if (!once)
            {
                return "";
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_LAYER_NAMES);
                if (block == null)
                {
                    return "";
                }
                SLAnswer tc;
                if (SendAndReceive(out tc, block) == 1)
                {
					block = tc.answer;
					// The answer is decoded as UTF-16LE and trailing NUL padding is removed.
					strLayerNames = Encoding.Unicode.GetString(block);
					strLayerNames = strLayerNames.TrimEnd('\0');
				}
				else
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_LAYER_NAMES)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return "";
				}
			}
			catch
			{
			}
			return strLayerNames;
        }

        /// <summary>
        /// Allows the user to control the main axis and three additional axis controllers
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.2.9. </remarks> 
        /// <param name="AxisName">Name of the axis. Names can be: Z, A, B and C</param>
        /// <param name="CommandType">0 = STOP; 1 = Move to; 2 = Reference Run</param> 
        /// <param name="Position">Position in millimeter</param> 
        /// <param name="RefRunType">defines direction of the reference run</param>
        /// <returns>No error, ... see error codes...</returns>
        public int AxisControllerCommand(String AxisName, int CommandType, Double Position, int RefRunType)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.2.1.9", ActVersion)) return 0;
			
			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_MOTOR_COMMAND, AxisName, CommandType, Position, RefRunType);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_MOTOR_COMMAND)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                // An exception returns 0 directly, with the same effect as the other methods.
                return 0;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the internal state value of the selected axis
        /// </summary>
        /// <remarks>This function will not be available for LaserDesk versions lower 1.8.2.9.</remarks> 
        /// <param name="AxisName">Name of the axis. Names can be: Z, A, B and C e.g.</param>
        /// <returns>value of the internal state of the axis</returns>
        public Int32 GetAxisState(String AxisName)
        {
			byte[] block;
			SLAnswer tc;
			Int32 retVal = 0; ;
			if (!once)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_MOTOR_STATE_COMMAND, AxisName);
                if (block == null)
                {
                    return 0;
                }
                if (SendAndReceive(out tc, block) == 1)
                {
					block = tc.answer;
					// The first four bytes of the answer are the axis state. If the exchange
					// failed, 0 is returned.
					retVal = BitConverter.ToInt32(block, 0);
				}
                else
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_MOTOR_STATE_COMMAND)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    retVal = 0;
                }
            }
            catch
            {
            }
            return retVal;
        }

        /// <summary>
        /// Set image transformation, to marking object of an active POF job.
        /// </summary>
        /// <remarks>Will not be available for LaserDesk versions lower 1.8.2.9.</remarks> 
        /// <param name="xshift">Unit: [mm]</param>
        /// <param name="yshift">Unit: [mm]</param>
        /// <param name="rotation">Unit: [turn]</param>
        /// <returns>No error, ... see error codes...</returns>
        public int SetPOFTransformation(Double xshift, Double yshift, Double rotation)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.2.1.9", ActVersion)) return 0;

			if (!rmOn)
            {
                return 0;
            }
            try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_VIRTUAL_FIELD_TRAFO, xshift, yshift, rotation);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_VIRTUAL_FIELD_TRAFO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// allows to set the transformation by using a full 3D transformation
        /// </summary>
        /// <remarks>Will not be available for LaserDesk versions lower 1.8.4.1.</remarks> 
        /// <param name="xshift">Unit: [mm]</param>
        /// <param name="yshift">Unit: [mm]</param>
        /// <param name="zshift">Unit: [mm]</param>
        /// <param name="M11">Transformation Matrix element (1st row, 1st col)</param>
        /// <param name="M12">Transformation Matrix element (1st row, 2nd col)</param>
        /// <param name="M21">Transformation Matrix element (2nd row, 1st col)</param>
        /// <param name="M22">Transformation Matrix element (2nd row, 2nd col)</param>
        /// <returns>No error, ... see error codes...</returns>
        public int Set3DTransformation(Double xshift, Double yshift, Double zshift, Double M11, Double M12, Double M21, Double M22)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.4.1.0", ActVersion)) return 0;

			if (!rmOn)
            {
                return 0;
            }
            try
            {   
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_3DSYSTEM_TRAFO, xshift, yshift, zshift, M11, M12, M21, M22);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_3DSYSTEM_TRAFO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// allows to set two different (one per ScanHead) 2d transformation matrix to ScanHead 1 and ScanHead 2
        /// </summary>
        /// <remarks>Will not be available for LaserDesk versions lower 1.8.4.1.</remarks> 
        /// <param name="xshift1">Unit: [mm]</param>
        /// <param name="yshift1">Unit: [mm]</param>
        /// <param name="M11_1">Transformation Matrix element (1st row, 1st col)</param>
        /// <param name="M12_1">Transformation Matrix element (1st row, 2nd col)</param>
        /// <param name="M21_1">Transformation Matrix element (2nd row, 1st col)</param>
        /// <param name="M22_1">Transformation Matrix element (2nd row, 2nd col)</param>
        /// <param name="xshift2">Unit: [mm]</param>
        /// <param name="yshift2">Unit: [mm]</param>
        /// <param name="M11_2">Transformation Matrix element (1st row, 1st col)</param>
        /// <param name="M12_2">Transformation Matrix element (1st row, 2nd col)</param>
        /// <param name="M21_2">Transformation Matrix element (2nd row, 1st col)</param>
        /// <param name="M22_2">Transformation Matrix element (2nd row, 2nd col)</param>
        /// <returns>No error, ... see error codes...</returns>
        public int Set2ScanHeadTransformation(Double xshift1, Double yshift1, Double M11_1, Double M12_1, Double M21_1, Double M22_1,
            Double xshift2, Double yshift2, Double M11_2, Double M12_2, Double M21_2, Double M22_2)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.4.1.0", ActVersion)) return 0;

			if (!rmOn)
            {
                return 0;
            }
            try
            {
				// Both heads' values are sent in one telegram, first all of head 1 and then all of
				// head 2, in the order of the parameters.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_2SCANHEAD_TRAFO, xshift1, yshift1, M11_1, M12_1, M21_1, M22_1, xshift2, yshift2, M11_2, M12_2, M21_2, M22_2);
                if (block == null)
                {
                    return 0;
                }
                retVal = this.SendAndReceive(out tc, block);
                if (retVal != 1)
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_2SCANHEAD_TRAFO)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    return 0;
                }
            }
            catch
            {
                retVal = 0;
            }
            return retVal;
        }

		/// <summary>
		/// Set the RTC card which should be used
		/// </summary>
		/// <remarks>Will not be available for LaserDesk versions lower 1.8.4.3.</remarks> 
		/// <param name="CardType">Type of the card. See Telecontrol documentation.</param>
		/// <param name="SerialNr">Serial number of the card</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SelectRTCCard(int CardType, int SerialNr)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			// Unlike the other gates, this does not test for an empty ActVersion first. The result
			// depends on how IsVersionOrHigher handles an empty string.
			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.4.2.3", ActVersion))
			{
				return 0;
			}

			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SELECT_CARD, CardType, SerialNr);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SELECT_CARD)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}
		/// <summary>
		/// Separates current vector graphic into points.
		/// </summary>
		/// <param name="UID">Identifier of the vector graphic. This has to be specfied even, if the current selected object is the vector graphic.</param>
		/// <param name="Distance">Distance between the points in point mode in mm units</param>
		/// <param name="MarkingTime">Expected time of use of the points in ms. Influences the laser power.</param>
		/// <param name="EqualDistance">if true, the distance between the points will be minimal to the specified distance. If false, the size of the vector graphic remains unchanged.</param>
		/// <returns>No error, ... see error codes...</returns>
		public int ConvertVectorToPoints(String UID, Double Distance, Int32 MarkingTime, Boolean EqualDistance)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			
			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.4.3.1", ActVersion))
			{
				return 0;
			}

			try
			{
				// The bool is sent as an int, 1 or 0.
				int ed = (EqualDistance ? 1 : 0);
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_CONVERT_VECTOR2POINTS, UID, Distance, MarkingTime, ed);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_CONVERT_VECTOR2POINTS)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}


		/// <summary>
		/// allows to set the laser beam (version 1 with resitriction of some parameters)
		/// </summary>
		/// <remarks>Will not be available for LaserDesk versions lower 1.8.4.3.</remarks> 
		/// <param name="Power">Value of the laser power</param>
		/// <param name="Frequency">Value of the frequency to use</param>
		/// <param name="PulseLength">Length of one pulse</param>
		/// <param name="OnTime">defines how long the laser should be on. If OnTime is 0, the laser will be shut down, 
		///	otherwise the laser stays on until a stop laser command is requested.</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SwitchLaserBeam(Double Power, Double Frequency, Int32 PulseLength, Double OnTime)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.4.3.1", ActVersion))
			{
				return 0;
			}

			try
			{
				// The last argument selects the restricted layout with an integer pulse length.
				// The overload below passes false for the full layout with a double pulse length.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_ACTIVATE_LASER_BEAM, Power, Frequency, PulseLength, OnTime, true);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_ACTIVATE_LASER_BEAM)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

		/// <summary>
		/// allows to set the laser beam (full version)
		/// </summary>
		/// <remarks>Will not be available for LaserDesk versions lower 1.8.6.14.</remarks> 
		/// <param name="Power">Value of the laser power</param>
		/// <param name="Frequency">Value of the frequency to use</param>
		/// <param name="PulseLength">Length of one pulse</param>
		/// <param name="OnTime">defines how long the laser should be on. If OnTime is 0, the laser will be shut down, 
		///	otherwise the laser stays on until a stop laser command is requested.</param>
		/// <returns>No error, ... see error codes...</returns>
		public int SwitchLaserBeam(Double Power, Double Frequency, Double PulseLength, Double OnTime)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			// Both overloads share command 47. Which one is sent depends on the version and on the
			// type of PulseLength.
			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.6.14.2", ActVersion))
			{
				return 0;
			}

			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_ACTIVATE_LASER_BEAM, Power, Frequency, PulseLength, OnTime, false);
				if (block == null)
				{
					return 0;
				}
				retVal = this.SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_ACTIVATE_LASER_BEAM)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

		/// <summary>
		/// Requests a head parameter to get an matrix or stands hint value for intrinsic adjustment
		/// </summary>
		/// <param name="HeadNr">Head on which the parameters should be read.</param>
		/// <param name="Selection"> 1 == request intrinsic standard hint, 2 == request intrinsic stand device calibration, 3 == request intrinsic current state, 4 == request intrinsic matrix, 5 == request intrinsic inverse matrix</param>
		/// <param name="par1">In case of requesting standard hint: Value of the error in x, in case of requesting stand device calibration: Stand device calibration, 
		///    otherwise: Unit [m]</param>
		/// <param name="par2">In case of requesting standard hint: Value of the error in y, 
		///    otherwise: Unit [m]</param>
		/// <returns>error code: 1:ok, 0:error or parameter do not exist</returns>
		/// Only for revision higher 1635 
		public int RequestHeadParameter(int HeadNr, int Selection, ref double par1, ref double par2)
        {
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!once)
            {
                return 0;
            }
			// This needs both an open connection and remote mode, and a version of at least
			// 1.6.1.1.
			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.6.1.1", ActVersion))
			{
				return 0;
			}
			try
            {
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_HEAD_VALUE, HeadNr, Selection);
                if (block == null)
                {
                    return 0;
                }
                if (SendAndReceive(out tc, block) == 1)
                {
					block = tc.answer;
					// The answer layout is an int status at offset 0, then par1 as a double at 4
					// and par2 as a double at 12, which needs at least 20 bytes.
					retVal = BitConverter.ToInt32(block, 0);
					// For selection 1 both outputs are set to 0 and the doubles are not read.
					if (Selection == 1) // only standard hint here
					{
						par1 = par2 = 0;
					}
					else
					{
						par1 = BitConverter.ToDouble(block, 4);
						par2 = BitConverter.ToDouble(block, 12);
					}
				}
                else
                {
                    tc.cmd = 0;
                }
                if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_HEAD_VALUE)
                {
                    m_transmission_error |= TransmissionErrorWrongMessage;
                    retVal = 0;
                }
            }
            catch
            {
            }
            return retVal;
        }

		/// <summary>
		/// Replaces a specific parameter in an active tmd file
		/// </summary>
		/// <param name="UID">unique name of the object</param>
		/// <param name="ParameterID">marking parameter ID</param>
		/// <param name="Value">float value of the parameter - same unit like LaserDesk - no conversion performed</param>
		/// <param name="ParameterSetName">Parameter set name, could be empty</param>
		/// <returns></returns>
		/// Only for revision higher 1635 
		public int ReplaceSpecificParameter(string UID, int ParameterID, double Value, string ParameterSetName)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			if (!once)
			{
				return 0;
			}
			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.6.3.0", ActVersion))
			{
				return 0;
			}
			try
			{

				    // Without a parameter-set name, the shorter telegram is sent, so that an empty
				    // name is not transmitted.
				    if (string.IsNullOrEmpty(ParameterSetName))
					{
						block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_REPLACE_PARAMETER, UID, ParameterID, Value);
					}
					else
					{
						block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_REPLACE_PARAMETER, UID, ParameterID, Value, ParameterSetName);
					}

				if (block == null)
				{
					return 0;
				}
				retVal = SendAndReceive(out tc, block);
				// Here the result of the exchange is not mapped to cmd = 0. A default answer has
				// cmd 0 and is therefore not counted as a wrong message.
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_REPLACE_PARAMETER)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					retVal = 0;
				}
			}
			catch
			{
			}
			return retVal;
		}

		/// <summary>
		/// Converts an STL file into slices and load this slices into LaserDesk. These slices consists of points (points with an additional ID, so e.g. the LaserDesk layer 
		/// visualisation could be used), vectors of type 3D or vectors of type 3Dinv
		/// </summary>
		/// <param name="filename">Name and path of the STL file</param>
		/// <param name="length">Length of the marking area in meter</param>
		/// <param name="width">Width of the marking area in meter</param>
		/// <param name="height">Height of the marking area in meter</param>
		/// <param name="xCenterPos">x center of the STL file in marking area</param>
		/// <param name="yCenterPos">y center of the STL file in marking area</param>
		/// <param name="zBasePos">z value of the lowest point of the STL file related to the marking area</param>
		/// <param name="slices">number of slices in z</param>
		/// <param name="options">0x01-worker makes a useless experiment switch on the right side of the stand</param>
		/// <param name="angleOffset">angle for rotating the output after computation is done</param>
		/// <param name="digOut">Bit mask to switch on special Digital Output Pins for the Input Output Box (0...7) 0 means switch pin off, 1 means switch pin on</param>
		/// <param name="digIn">Bit mask in which digital input pins it is waited for starting the generation of the slice (0...7) 0 means no wait, 1 means wait</param>
		/// <remarks>
		/// 0x01 worker marks on the right side of the stand<br>
		/// 
		/// Digital Output Pins: (for all marker systems with RTC4, RTC5, PowerMarker I or II e.g.)<br>
		/// Bit 0: Generate Turn Trigger for servo turn table<br>
		/// </remarks>
		/// This function is only available beginning with revision r2528 from 14.01.2019. 
		/// <returns>Returns 1 for success, 0 for error (e.g. STL file was not loaded) or error code</returns>
		public int SliceSTLFile(string filename, double length, double width, double height, double xCenterPos, double yCenterPos, double zBasePos, 
				double slices, int options, double angleOffset, int digOut, int digIn)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.6.4.0", ActVersion)) return 0;
			
			if (!rmOn)
			{
				return 0;
			}
			// Both bit masks are limited to 0 through 7. Values outside this range are rejected
			// before sending.
			if ((digIn < 0) || (digIn > 7) || (digOut<0) || (digOut>7))
			{
				return 0;
			}
			try
			{

				// The options are passed as uint, so a negative int keeps its bit pattern.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_STL_SLICING, filename, length, width, height,
					xCenterPos, yCenterPos, zBasePos, slices, (uint)options, angleOffset, digOut, digIn);

				if (block == null)
				{
					return 0;
				}
				retVal = SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_STL_SLICING)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the number of markings for an object
		/// </summary>
		/// <param name="UID">Unique identifier of the graphic object</param>
		/// <param name="MarkingCount">Number of markings of the object</param>
		/// <returns>success or error code</returns>
		public int SetMarkingCount(string UID, int MarkingCount)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.6.6.0", ActVersion)) return 0;
			
			if (!rmOn)
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_MARKING_COUNT, UID, MarkingCount);
				if (block == null)
				{
					return 0;
				}
				retVal = SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_MARKING_COUNT)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the data for the control nodes for the active POF job
		/// </summary>
		/// <param name="ID">IDs of the control nodes</param>
		/// <param name="xshift">Unit: [mm]</param>
		/// <param name="yshift">Unit: [mm]</param>
		/// <param name="rotation">Unit: [turn]</param>
		/// <returns></returns>
		public int SetControlNodesTransformation(int[] ID, Double[] xshift, Double[] yshift, Double[] rotation)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.6.11.0", ActVersion)) return 0;
			
			if (!rmOn)
			{
				return 0;
			}
			// All four arrays must have the same length. A null array throws here, because this
			// check is outside the try block.
			if ((ID.Length != xshift.Length) || (ID.Length != yshift.Length) || (ID.Length != rotation.Length))
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_SET_CONTROL_NODES_TRAFO, ID, xshift, yshift, rotation);
				// Telegrams longer than 4095 bytes are not sent, which limits how many nodes fit
				// in one call.
				if ((block == null) || (block.Length > TelegramBuilder.MAX_LD_BUFFER))
				{
					return 0;
				}
				retVal = SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_SET_CONTROL_NODES_TRAFO)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}
		#region Rotating Dot Filling
		/// <summary>
		/// Applies or deletes the filling on an active POF job. This function only starts the change, but does not wait until its done.
		/// </summary>
		/// <param name="UID">Unique name of the graphic object in LaserDesk</param>
		/// <param name="fill">1: Generates a rotation dot filling, 0: deletes the dot filling</param>
		/// <returns>No error or error code</returns>
		public int ApplyFillingNoWait(string UID, int fill)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			if (string.IsNullOrEmpty(ActVersion) || !TelegramBuilder.IsVersionOrHigher("1.6.18.300", ActVersion))
				return 0;

			if (!rmOn)
				return 0;
			
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_APPLY_FILLING, UID, fill);
				if (block == null)
				{
					return 0;
				}
				retVal = SendAndReceive(out tc, block);
				if (retVal != 1)
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_APPLY_FILLING)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					return 0;
				}
			}
			catch
			{
				retVal = 0;
			}
			return retVal;
		}
		/// <summary>
		/// Applies or deletes the filling on an active POF job. This function waits until the change is finished or until if an error occured during the execution time
		/// </summary>
		/// <param name="UID">Unique name of the graphic object in LaserDesk</param>
		/// <param name="fill">1: Generates a rotation dot filling, 0: deletes the dot filling</param>
		/// <returns>Returns 1 in case of success, 0 or an error code in case of an error</returns>
		public int ApplyFilling(string UID, int fill)
		{
			// This sends the same command as ApplyFillingNoWait and then waits for Ready or Error
			// like OpenJob_Sync. The budget is m_execution_timeout rounds, read before sending.
			int retVal = 0;
			int timeout = m_execution_timeout;
			retVal = ApplyFillingNoWait(UID, fill);

			if (retVal > 0)
			{
				UInt32 state;
				
				try
				{
					// The fill telegram is saved so that GetByteStream still shows it after the
					// state polling.
					byte[] old = LastTelegram;

					// wait for execution ready and save last telegramm
					do
					{
						state = GetState();
						timeout--;
					}
					while (((state & StateReady) == 0) &&
							((state & StateError) == 0) &&
							(timeout > 0));
					LastTelegram = old;
					if ((state & (StateReady | StateError)) == 0)
					{
						m_transmission_error |= TransmissionErrorNoCommunication;
						retVal = 0;
					}
					else if ((state & StateError) > 0)
					{
						retVal = 0;
					}
					else if ((state & StateReady) == 0)
					{
						retVal = 0;
					}
					else
					{
						retVal = 1;
					}
				}
				catch
				{
					retVal = 0;
				}
			}
			return retVal;
		}
		#endregion Rotating Dot Filling
		/// <summary>
		/// Reads additional State for the selected Head and Index Number
		/// </summary>
		/// <param name="HeadNo">The number of the Scanhead</param>
		/// <param name="Selection"> 1 == read marking stroke values, 2 == read state of Laser on stroke begin, 3 == read state of Laser on stroke end, 4 == read state of Laser off stroke begin, 5 == read state of Laser off stroke end, 6 == read position of X stroke begin, 7 == read position of X stroke end, 8 == read position of Y stroke begin, 9 == read position of Y stroke end, 10 == read speed in X of stroke, 11 == read speed in X of stroke begin, 12 == read speed in X of stroke end, 13 == read speed in Y, 14 == read speed in Y at stroke begin, 15 == read speed in Y at stroke end, 16 == read power value, 17 == read power delay, 18 == read positions X,Y at begin and end of stroke, 19 == read laser on and off positions at begin and end of stroke</param>
		/// <param name="par1">No parameter in Preliminary</param>
		/// <param name="par2">No parameter in Preliminary</param>
		/// <returns>Returns 1 in case of success, 0 or an error code in case of an error</returns>
		public int GetExtendedHeadStateValue(int HeadNo, int Selection, out double par1, out double par2) 
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;

			// Both outputs are assigned first, because an out parameter must be set on every early
			// return.
			par1 = par2 = 0;

			if (!once)
			{
				return 0;
			}
			if (!rmOn || !TelegramBuilder.IsVersionOrHigher("1.6.22.1", ActVersion))
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_EXTENDED_HEAD_STATE, HeadNo, Selection);
				if (block == null)
				{
					return 0;
				}
				if (SendAndReceive(out tc, block) == 1)
				{
					block = tc.answer;
					// This uses the same layout as RequestHeadParameter: an int status at 0 and
					// doubles at 4 and 12, which needs 20 bytes.
					retVal = BitConverter.ToInt32(block, 0);
					par1 = BitConverter.ToDouble(block, 4);
					par2 = BitConverter.ToDouble(block, 12);
				}
				else
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_EXTENDED_HEAD_STATE)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					retVal = 0;
				}
			}
			catch
			{
			}
			return retVal;
		}
		/// <summary>
		/// Reads additional State for the selected Head
		/// </summary>
		/// <param name="HeadNo">The number of the Scanhead</param>
		/// <param name="par">Array with 18 double values is used where the elements have the same meaning like <see cref="GetExtendedHeadStateValue"/> 
		/// for selection for 1..18 </param>
		/// <returns>Returns 1 in case of success, 0 or an error code in case of an error</returns>
		public int GetExtendedHeadState(int HeadNo, out double[] par)
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			// A new array of 18 zeros is always returned, even on failure.
			par = new double[18];
			if (!once)
			{
				return 0;
			}
			// Unlike GetExtendedHeadStateValue, this does not require remote mode.
			if (!TelegramBuilder.IsVersionOrHigher("1.6.22.1", ActVersion))
			{
				return 0;
			}
			try
			{
				// Selection 0 asks for all values at once.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_EXTENDED_HEAD_STATE, HeadNo, 0);
				if (block == null)
				{
					return 0;
				}
				if (SendAndReceive(out tc, block) == 1)
				{
					block = tc.answer;
					// Success is taken from the exchange itself. The status int at offset 0 of the
					// answer is not read.
					retVal = 1;
					for (int i = 0; i < 18; i++)
					{
						// The doubles follow the status int at offsets 4, 12, …, 140, so the
						// answer needs at least 148 bytes. A shorter answer throws and returns 0,
						// with zeros or partial values in par.
						par[i] = BitConverter.ToDouble(block, 4 + 8 * i);
					}
				}
				else
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_EXTENDED_HEAD_STATE)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					retVal = 0;
				}
			}
			catch
			{
			}
			return retVal;
		}
		/// <summary>
		/// Reads specific sensor value
		/// </summary>
		/// <param name="HeadNo">The number of the Scanhead</param>
		/// <param name="Selection">Id of the sensor module which should be used, if only this sensor should be used value "WorkingContainer" is readed</param>
		/// <param name="value">Parameter: Value returned as double</param>
		/// <returns>Returns 1 in case of success, 0 or an error code in case of an error</returns>
		/// 
		public int GetSensorValue(int HeadNo, int Selection, out double value) 
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			value = 0;

			if (!once)
			{
				return 0;
			}
			if (!TelegramBuilder.IsVersionOrHigher("1.6.25.40", ActVersion))
			{
				return 0;
			}
			try
			{
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_SENSOR_DATA, HeadNo, Selection);
				if (block == null)
				{
					return 0;
				}
				// The answer layout is an int status at 0, an int identifier at 4 and a double
				// value at 8, which needs 16 bytes.
				if (SendAndReceive(out tc, block) == 1) // the first int is status information (success or failure)
				{
					block = tc.answer;
					retVal = BitConverter.ToInt32(block, 0);
					// The identifier is decoded and discarded. The call still throws if the answer
					// is too short.
					BitConverter.ToInt32(block, 4); // second is the Identifier of the value
					value = BitConverter.ToDouble(block, 8); // the returned value
				}
				else
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_SENSOR_DATA)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					retVal = 0; // but return 0 for failure
				}
			}
			catch
			{
			}
			return retVal;
		}
		/// <summary>
		/// Reads all Sensor Values
		/// </summary>
		/// <param name="HeadNo">The number of the Scanhead</param>
		/// <param name="number">Return value: Array with nummeric ids of the sensor values</param>
		/// <param name="values">Return value: Array with current values of the sensors in double format</param>
		/// <returns>Returns 1 in case of success, 0 or an error code in case of an error</returns>
		/// 
		public int GetAllSensorValues(int HeadNo, out int[] number, out double[] values) 
		{
			byte[] block;
			SLAnswer tc;
			int retVal = 0;
			// The outputs stay null unless the status in the answer is 1.
			number = null;
			values = null;
			if (!once)
			{
				return 0;
			}
			if (!TelegramBuilder.IsVersionOrHigher("1.6.25.40", ActVersion))
			{
				return 0;
			}
			try
			{
				// Selection 0 asks for all sensors of the head.
				block = TelegramBuilder.MakeCommand(TelegramBuilder.RM_GET_SENSOR_DATA, HeadNo, 0);
				if (block == null)
				{
					return 0;
				}
				if (SendAndReceive(out tc, block) == 1) // the first int is the status information
				{
					block = tc.answer;
					retVal = 1;
					byte[] conv = new byte[4];
					Array.Copy(block, 0, conv, 0, 4);
					retVal = BitConverter.ToInt32(conv, 0);
					if (retVal == 1)
					{
						conv = new byte[8];
						int i = 0;
						int ix = 4;
						List<int> numbers = new List<int>();
						List<double> valueList = new List<double>();
						// After a four-byte status, the records are twelve bytes each: an int
						// identifier followed by a double value. For example, a 28-byte answer
						// gives two records, and any trailing bytes that do not form a full record
						// are ignored.
						while (block.Length >= (ix + 12))
						{
							Array.Copy(block, 4 + i * 12, conv, 0, 4);
							numbers.Add(BitConverter.ToInt32(conv, 0));
							Array.Copy(block, 8 + i * 12, conv, 0, 8);
							valueList.Add(BitConverter.ToDouble(conv, 0));
							ix += 12;
							i++;
						}
						number = numbers.ToArray();
						values = valueList.ToArray();
					}
				}
				else
				{
					tc.cmd = 0;
				}
				if (tc.cmd != 0 && tc.cmd != TelegramBuilder.RM_GET_SENSOR_DATA)
				{
					m_transmission_error |= TransmissionErrorWrongMessage;
					// A wrong message discards the status, but number and values may already have
					// been filled.
					retVal = 0; // but return 0 for failure
				}
			}
			catch
			{
			}
			return retVal;
		}
		#endregion
	}
}
