/*
 * Runs a TCP client that connects to a set or loopback endpoint and hands the connection to a
 * background worker thread. Callers put outgoing telegrams into sendbuf, and the worker writes
 * them one at a time, holding back the next until an answer has been parsed. Incoming bytes are
 * joined with any leftover from the previous read and checked by TelegramBuilder. A complete
 * answer becomes an SLAnswer in cmdAnswer and raises recEvent. The worker stops when m_go is
 * cleared or the link fails, leaving its exit status in retVal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MelsaNo
{
	public class TCP_Handler
	{
		public TcpClient csock { get; set; }
		private Thread cthrd;
		private ThreadStart thrdgo;
		/// <summary>
		/// Loop flag for the worker; clearing it from another thread ends the loop after the
		/// current pass, closes the socket and sets retVal to 1.
		/// </summary>
		public bool m_go;
		public int Port { get; set; }

		public bool m_connected { get; set; }

        public IPEndPoint ipServer;
        public IPAddress adr;
        public Socket remotesock;
        public byte[] cadr;

		/// <summary>
		/// Worker exit status: 0 while running, 1 after an orderly stop, and -1 to -6 naming which
		/// failure check ended the thread.
		/// </summary>
		public int retVal { get; set; }

		/// <summary>
		/// The worker locks each queue while touching it, so other threads should lock the same
		/// queue when they enqueue or dequeue.
		/// </summary>
		public Queue<byte[]> sendbuf;
		public Queue<SLAnswer> cmdAnswer;

		/// <summary>
		/// Bytes left after the last telegram check; they are put in front of the next read.
		/// </summary>
		public byte[] receivebuf;

		/// <summary>
		/// Set once a telegram is written and cleared when an answer is parsed, so at most one
		/// request is outstanding.
		/// </summary>
		private bool WaitForAnswer {get;set;}

		public event ReceiveEvent recEvent;        

		public TCP_Handler () 
		{
			sendbuf = new Queue<byte[]>();
			cmdAnswer = new Queue<SLAnswer>();
			receivebuf = null;
			adr = null;
		}

		/// <summary>
		/// Initializes the TCP Connection.        
		/// </summary>
		/// <returns>Returns true if connection was established successfully, otherwise false.</returns>
		public bool InitTCPHandler()
		{
			m_go = true;
			m_connected = false;
            remotesock = null;

			if (Port == 0) 
			{
				Port = 2607;
			}
			csock = new TcpClient ();
            
			// Without an explicit address, the loopback of the family chosen by
			// TelegramBuilder.isIPv4 is used.
			if (adr == null)
            {
                if (TelegramBuilder.isIPv4)
                {
                    cadr = new byte[4] { 127, 0, 0, 1 };
                }
                else
                {
                    cadr = System.Net.IPAddress.IPv6Loopback.GetAddressBytes();
                }
                adr = new IPAddress(cadr);
            }
            ipServer = new IPEndPoint(adr, Port);
			try 
			{                
				// This is a blocking connect; if it fails, no thread is started and m_go is
				// cleared.
				csock.Connect (ipServer);
			}
            catch (SocketException)
            {
				m_go = false;
				return false;
			}

			// retVal is reset before the thread starts so an exit code from an earlier run is not
			// read as the new state.
			thrdgo = new ThreadStart (TWorkerClient);
			retVal = 0;
			cthrd = new Thread (thrdgo);
			cthrd.Start ();

			return true;
		}
		/// <summary>
		/// Worker thread loop that sends queued telegrams and receives the answers.
		/// </summary>
		public void TWorkerClient()
		{
			Byte[] buffer = new Byte[1000];
			Byte[] dbuffer;
			int ret;
			int cmd;
			int sendstatus;
			NetworkStream stream;
			bool nbstatus;
            SLAnswer ans;

			if (!csock.Client.Connected)
			{
				m_go = false;
				retVal = -1;
				return;
			}
			try 
			{
				// Passing true makes the stream own the socket, so closing the stream also closes
				// it.
				stream = new NetworkStream (csock.Client, true);
				csock.Client.SendTimeout = 1000;
			}
			catch
			{
				m_go = false;
				retVal = -2;
				return;
			}
			m_connected = true;
			WaitForAnswer = false;
			do
			{
				if ((sendbuf.Count > 0) && (!WaitForAnswer))
				{
					try
					{
						lock (sendbuf)
							dbuffer = sendbuf.Dequeue();
						// A null entry is dropped and does not set WaitForAnswer.
						if (dbuffer != null)
						{
							WaitForAnswer = true;
							stream.Write(dbuffer, 0, dbuffer.Length);
						}
						dbuffer = null;
					}
					catch (SocketException)
					{
						m_connected = false;
						m_go = false;
						continue;
					}
					catch(IOException)
					{
						//we'll ignore the error and let the
						//socket close in an orderly fashion
						m_connected = false;
						stream.Close ();
						csock.Client.Close ();
						csock.Close ();
						m_go = false;
						retVal = -3;
						return;
					}
				}
                if (stream == null)
                {
                    m_connected = false;
                    csock.Client.Close();
                    csock.Close();
                    m_go = false;
                    retVal = -4;
                    return;
                }
                if (stream.DataAvailable)
				{
					cmd = 0;
					// Reads at most 100 bytes per pass; for example, 30 leftover bytes and 40 new
					// ones give a 70-byte dbuffer with the leftover first.
					ret = stream.Read(buffer, 0, 100);
					if (receivebuf != null)
					{
						dbuffer = new Byte[ret + receivebuf.Length];
						Array.Copy(buffer, 0, dbuffer, receivebuf.Length, ret);
						Array.Copy(receivebuf, 0, dbuffer, 0, receivebuf.Length);
					}
					else
					{
						dbuffer = new Byte[ret];
						Array.Copy(buffer, dbuffer, ret);
					}
					// A return of 1 means dbuffer holds a complete telegram, and -1 discards the
					// remainder; any other value keeps receivebuf for the next pass.
					ret = TelegramBuilder.CheckTelegram(dbuffer,out receivebuf);
					if (ret == 1)
					{
					    // The answer is queued before recEvent fires, so handlers can already
					    // dequeue it.
					    sendstatus = TelegramBuilder.ExtractCommand(ref cmd,ref dbuffer);
                        ans = new SLAnswer();
                        ans.answer = dbuffer;
                        ans.cmd = cmd;
						lock (cmdAnswer)
							cmdAnswer.Enqueue(ans);
						WaitForAnswer = false;
						if (recEvent != null)
							recEvent(sendstatus);							
					}
					else if (ret == -1)
					{
						receivebuf = null;
					}
				}
				if (receivebuf != null)
				{
					cmd = 0;
					dbuffer = (Byte[])receivebuf.Clone();
					ret = TelegramBuilder.CheckTelegram(dbuffer,out receivebuf);
					if (ret == 1)
					{
						TelegramBuilder.ExtractCommand(ref cmd,ref dbuffer);
					}
					else if (ret == -1)
					{
						receivebuf = null;
					}
				}
				
				// A zero-byte non-blocking send probes whether the connection is still alive; the
				// original blocking mode is restored in finally.
				nbstatus = csock.Client.Blocking;
				try
				{
                    Byte[] sbuffer = new Byte[1];
                    csock.Client.Blocking = false;
					ret = csock.Client.Send(sbuffer, 0, 0, SocketFlags.None);
				}
                catch(SocketException se)
                {
					ret = se.NativeErrorCode;
					// Only error code 10035 is tolerated; any other error closes everything and
					// ends the thread with retVal -5.
					if (!ret.Equals(10035))
					{
						m_connected = false;
						stream.Close ();
						csock.Client.Close ();
						csock.Close ();
						m_go = false;
						retVal = -5;
						return;
					}
				}
				finally
				{
					if (csock.Client != null)
						csock.Client.Blocking = nbstatus;
				}
				if (!csock.Client.Connected)
				{
					m_connected = false;
					stream.Close ();
					csock.Client.Close ();
					csock.Close ();
					m_go = false;
					retVal = -6;
					return;
				}
				// The 10 ms pause keeps the polling loop from spinning the CPU.
				Thread.Sleep (10);
			}while (m_go == true);
			// Reached only after m_go was cleared by another thread.
			stream.Close ();
			if (csock.Client != null) 
			{
				csock.Client.Close ();
				csock.Close ();
			}
			m_connected = false;
			WaitForAnswer = false;
			retVal = 1;
			return;
		}
	}
}
