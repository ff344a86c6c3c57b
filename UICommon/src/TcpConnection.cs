using System;
using System.Net.Sockets;

namespace UICommon
{
    /// <summary>
    /// TCP client connection that records the last error text instead of throwing, and reports
    /// success as a bool.
    /// </summary>
    public class TcpConnection : IDisposable
    {
        #region Public properties

        public bool Connected
        {
            get { return _connected; }
        }

        public int Port
        {
            get { return _portNumber; }
            set { _portNumber = value; }
        }

        public string Address
        {
            get { return _hostAddress; }
            set { _hostAddress = value; }
        }

        public string LastError
        {
            get { return _lastError; }
            set { _lastError = value; }
        }

        #endregion

        #region Private fields

        private int _portNumber;
        private bool _connected = false;
        private string _hostAddress = "127.0.0.1";
        private string _lastError = "";

        private TcpClient _client = null;

        /// <summary>
        /// Receive buffer size for the socket, in bytes.
        /// </summary>
        const int TcpClientReceiveBufferSize = 100000;

        #endregion

        #region Methods

        public TcpConnection()
        {

        }

        /// <summary>
        /// The finalizer closes the client if Dispose was never called.
        /// </summary>
        ~TcpConnection()
        {
            Close();
        }

        public bool Open()
        {
            // Opening again while connected does nothing and returns true, even if Port or Address
            // has changed since.
            if (_connected)
            {
                return true;
            }

            try
            {
                // This constructor connects right away and can block until the connection attempt
                // ends.
                _client = new TcpClient(_hostAddress, _portNumber);
                _client.ReceiveBufferSize = TcpClientReceiveBufferSize;
 
                _connected = true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                _connected = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Non-blocking open. In some situations, such as UI connecting but host is busy with an image and
        /// unable to talk to UI, the "Open" can cause UI to hang until the connection eventually times out.
        /// This open waits at most timeOutMS instead of allowing the unlimited block.
        /// </summary>
        public bool TryOpen(int timeOutMS)
        {
            // A previous client is closed first, so its socket is not left open.
            Close();
            _connected = false;

            try
            {
                _client = new TcpClient();
                _client.ReceiveBufferSize = TcpClientReceiveBufferSize;

                IAsyncResult result = _client.BeginConnect(_hostAddress, _portNumber, null, null);

                // Waits up to timeOutMS; Connected is checked afterwards whatever the wait
                // returned.
                result.AsyncWaitHandle.WaitOne(timeOutMS, true);

                _connected = _client.Connected;
                if (!_connected)
                {
                    // The client is closed when the connection was not made in time, so a late
                    // connect does not leave a socket behind.
                    _client.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                _connected = false;
                return false;
            }

            return true;
        }

        public bool Open(int port, string address)
        {
            if (_connected)
            {
                // While connected, the call fails only when the target differs; a matching target
                // simply returns true from Open.
                if (_portNumber != port || _hostAddress != address)
                {
                    LastError = "Already connected to different port/address";
                    return false;
                }
            }

            _portNumber = port;
            _hostAddress = address;

            return Open();
        }

        public bool SocketConnected()
        {
            if(_client == null)
            {
                return false;
            }


            // If connected locally the connected flag might not be reliable. This method attempts to confirm the connection by polling
            if (!_connected)
            {
                return false;
            }

            // A socket that is readable but has 0 bytes available has been closed by the remote
            // side. The poll waits 1000 microseconds.
            if (_client.Client.Poll(1000, SelectMode.SelectRead) && (_client.Client.Available == 0))
            {
                return false;
            }
            return true;
        }

        public bool Close()
        {
            try
            {
                if (_client != null)
                {
                    // The client is set to null so that a second Close, or the finalizer, does
                    // nothing.
                    _client.Close();
                    _client = null;
                    _connected = false;
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }

            return true;
        }

        public bool Send(byte[] buffer)
        {
            // Send data from the start of the buffer until there is nothing left in it

            int offset = 0; 
            // A null buffer throws here; it is not turned into a LastError.
            int buffSize = buffer.Length;

            // Sending 0 bytes is easy: The while loop never executes
            while (offset < buffSize)
            {
                try
                {
                    // Send can write fewer bytes than requested, so the offset moves forward by
                    // the count it returns.
                    offset += _client.Client.Send(buffer, offset, buffSize - offset, SocketFlags.None);
                }
                catch (SocketException ex)
                {
                    // These errors mean the send buffer is temporarily full, so the loop sleeps 30
                    // ms and retries without a limit.
                    if (ex.SocketErrorCode == SocketError.WouldBlock ||
                        ex.SocketErrorCode == SocketError.IOPending ||
                        ex.SocketErrorCode == SocketError.NoBufferSpaceAvailable)
                    {
                        // socket buffer is probably full, wait and try again
                        System.Threading.Thread.Sleep(30);
                    }
                    else
                    {
                        LastError = ex.Message;
                        return false;
                    }
                } 
            }

            return true;
        }

        public bool Receive(ref byte[] buffer, ref int size)
        {
            // A null buffer is reported through LastError rather than thrown.
            if (buffer == null)
            {
                LastError = "Buffer is null";
                return false;
            }

            try
            {
                // Nothing is read when no bytes are waiting, and size is then left unchanged while
                // the call still returns true.
                if (_client.Client.Available > 0)
                {
                    // how much data is available now
                    size = _client.Client.Receive(buffer);
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }

            return true;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose and the finalizer both go through Close, which is safe to call more than
            // once.
            this.Close();

            return;
        }

        #endregion
    }
}
