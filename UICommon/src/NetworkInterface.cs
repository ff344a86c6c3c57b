/*
 * Keeps one TCP connection to a host and splits the incoming bytes into messages: each has a text
 * header that ends in a blank line and holds Content-Length and Attachment-Length fields, followed
 * by XML and an optional binary attachment. Open connects the socket and starts a background
 * worker. The worker loops: it receives bytes, joins them onto leftovers, cuts out complete
 * messages, dispatches each to the callback that RegisterForMessage stored under the message's
 * integer type attribute, then sends at most one packet queued by Send. Send only enqueues, and
 * Close only sets a flag; once the worker sees the flag, it closes the socket, drops every
 * callback and raises the connection-lost events. Errors show up in LastError and
 * NetworkErrorEvent, and an exception while parsing or handling a message ends the connection.
 */
namespace UICommon
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.ComponentModel;
    using System.Text;
    using System.Net.Sockets;    

    public class NetworkInterface : IDisposable
    {
        public delegate void ConnectionLostEventHandler(string reason);
        public delegate void NetworkErrorEventHandler(string reason);

        /// <summary>
        /// Receives the XML text of one message and its attachment bytes, which are an empty array
        /// when Attachment-Length is 0; it is invoked on the worker thread.
        /// </summary>
        public delegate void HandleMessageCallback(string data, byte[] attachment);

        /// <summary>
        /// This event gets triggered when the connection is terminated
        /// </summary>
        public event EventHandler ConnectionWasLost;

        /// <summary>
        /// A string detailing why the connection was terminated
        /// </summary>
        public event ConnectionLostEventHandler ConnectionWasLostWithReason;

        /// <summary>
        /// A string detailing why a network error occurred
        /// </summary>
        public event NetworkErrorEventHandler NetworkErrorEvent;
        
        /// <summary>
        /// Written by Open, Send, RegisterForMessage and the parsing paths, each with a prefix
        /// naming the step that failed; Open resets it to empty on every call.
        /// </summary>
        public string LastError { get { return this._lastError; } set { _lastError = value; } }
        public string HostAddress { get { return this._socket.Address; } }
        public int Port {get { return this._socket.Port; }}
        /// <summary>
        /// Reflects the socket's own state, not whether the worker is still running.
        /// </summary>
        public bool IsConnected {get { return (_socket != null && _socket.Connected); }}
        
        private TcpConnection _socket;
        private System.ComponentModel.BackgroundWorker _processThread;
        /// <summary>
        /// Shared between threads: Close() and the worker set it, and the worker loop exits at its
        /// next condition check once it is true.
        /// </summary>
        private bool _socketClosing;

        /// <summary>
        /// Maps message type ids to handlers; it is locked on itself because RegisterForMessage
        /// runs on caller threads and HandleMessage runs on the worker.
        /// </summary>
        private SortedList<int, HandleMessageCallback> _messageCallbacks = new SortedList<int, HandleMessageCallback>();
        /// <summary>
        /// Packed outgoing messages waiting for the worker, guarded by _lockObject.
        /// </summary>
        private Queue<byte[]> _sendPacketsQueue = new Queue<byte[]>();
        private readonly Object _lockObject = new Object();
        /// <summary>
        /// Written by Close() or by the worker before the loop ends, then read once by the private
        /// Close for the lost-connection events.
        /// </summary>
        private string _disconnectReason = "";
        private string _lastError = "";
    
        /// <summary>
        /// Only records the endpoint; nothing connects until Open.
        /// </summary>
        public NetworkInterface(string hostaddress, int port)
        {
            _socket = new TcpConnection();
            _socket.Port = port;
            _socket.Address = hostaddress;
        }


        /// <summary>
        /// Runs only if Dispose was never called, and like Dispose it only flags the worker to
        /// stop.
        /// </summary>
        ~NetworkInterface() // finalizer
        {
            Dispose(false);
        }

        #region Management Methods

        /// <summary>
        /// Called at the end of the worker's DoWork, so it runs on the worker thread, and so do the
        /// events it raises.
        /// </summary>
        private void Close(string reason)
        {
            // Unhooking DoWork and dropping the reference lets the next Open build a new worker
            // rather than reuse this one.
            if (_processThread != null)
            {
                _processThread.WorkerSupportsCancellation = true;
                _processThread.DoWork -= _processThread_DoWork;
                _processThread.CancelAsync();
                _processThread = null;
            }
            
            _socket.Close();
            // Every registration is discarded, so callers must register again after reconnecting.
            lock (_messageCallbacks)
            {
                _messageCallbacks.Clear();
            }

            if (this.ConnectionWasLostWithReason != null)
            {
                ConnectionWasLostWithReason(reason);
            }

            if (this.ConnectionWasLost != null)
            {
                // Raised with a null sender and null arguments.
                this.ConnectionWasLost(null, null);
            }
        }

        /// <summary>
        /// Closes nothing itself: it sets the flag the worker loop checks, and the worker does the
        /// teardown with the reason "User Requested". With no worker running, only the two fields
        /// change.
        /// </summary>
        public void Close()
        {
            _disconnectReason = "User Requested";
            _socketClosing = true;
        }

        #endregion Management Methods

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);            
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The disposing flag is not used; both paths end in Close().
        /// </summary>
        public void Dispose(bool disposing)
        {
            Close();
        }

        #endregion IDisposable Implementation

        #region Connection Methods

        /// <summary>
        /// Returns true only when a socket that was not connected opens successfully; an already
        /// connected socket leaves success false. Exceptions are caught, stored in LastError,
        /// raised through NetworkErrorEvent and reported as false.
        /// </summary>
        public bool Open()
        {
            bool success = false;

            try
            {
                LastError = "";

                if (_socket == null)
                {
                    // recreate socket from scratch
                    _socket = new TcpConnection();
                }
            
                if (_socket != null && _socket.Connected == false)
                {
                    if (_socket.Open() == false)
                    {                        
                        return false;
                    }
                    // Both are cleared before the worker starts because a true flag left by an
                    // earlier Close would make the new loop exit at once.
                    _socketClosing = false;
                    _disconnectReason = "";
                    // Close drops the stopped worker, so an Open after a lost or closed
                    // connection starts a new one.
                    if (_processThread == null)
                    {
                        _processThread = new BackgroundWorker();
                        _processThread.WorkerReportsProgress = true;
                        _processThread.WorkerSupportsCancellation = true;
                        _processThread.DoWork += _processThread_DoWork;
                        _processThread.RunWorkerAsync();
                    }

                    success = true;
                }                
            }
            catch (Exception e)
            {
                LastError = "Open:" + e.Message;
                if (NetworkErrorEvent != null)
                {
                    NetworkErrorEvent(LastError);
                }
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Fails and sets LastError when the id already has a handler or the same delegate is
        /// already registered under another id, so each id maps to one handler and each handler to
        /// one id.
        /// </summary>
        public bool RegisterForMessage(int id, HandleMessageCallback callback)
        {
            lock (_messageCallbacks)
            {
                if (_messageCallbacks.ContainsKey(id))
                {
                    LastError = "Message: " + id + " already added";
                    return false;
                }
            
                if (_messageCallbacks.ContainsValue(callback))
                {
                    LastError = "Callback for message: " + id + " already added";
                    return false; 
                }            
            
                _messageCallbacks.Add(id, callback);
                return true;
            }
        }

        /// <summary>
        /// Only enqueues; the worker sends the bytes later, one packet per loop pass, in queue
        /// order. Errors from Pack are reported through LastError and NetworkErrorEvent instead of
        /// being thrown.
        /// </summary>
        public void Send(Message msg)
        {
            try
            {
                byte[] msgData = msg.Pack();     //Pack the message before attempting to send
                lock (_lockObject)
                {
                    _sendPacketsQueue.Enqueue(msgData);
                    System.Threading.Monitor.Pulse(_lockObject);
                }                
            }
            catch (Exception e)
            {
                LastError = "Send:" + e.Message;
                if (NetworkErrorEvent != null)
                {
                    NetworkErrorEvent(LastError);
                }
            }
            
        }

        /// <summary>
        /// A probe: returns true at once when already connected; otherwise it calls TryOpen with
        /// timeOut_ms and then closes the socket again, so a true result leaves nothing connected.
        /// Any exception gives false.
        /// </summary>
        public bool TestForConnectivity(int timeOut_ms)
        {
            bool result = false;

            try
            {
                if (_socket == null)
                {
                    // recreate socket from scratch
                    _socket = new TcpConnection();
                }
                else if (_socket.Connected)
                {
                    return true;
                }

                if (_socket != null && !_socket.Connected)
                {
                    result = _socket.TryOpen(timeOut_ms);
                }
            }
            catch (Exception)
            {
                return false;
            }

            // Kill the socket
            _socket.Close();
            return result;
        }

        #endregion Connection Methods

        #region Private Methods

        /// <summary>
        /// Each pass checks the socket, reads and parses incoming data, then sends at most one
        /// queued packet. Any exception, including those rethrown by the parser or a message
        /// handler, ends the loop with a coded reason, and the private Close runs after the loop in
        /// every case.
        /// </summary>
        private void _processThread_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = null;
            // Passed by ref so Receive can hand back a buffer, with rec set to the byte count;
            // leftoverBuffer carries a partial message from one pass to the next.
            byte[] recBuffer = new byte[25000];
            byte[] leftoverBuffer = new byte[0];
            var activeConnection = false;

            worker = sender as BackgroundWorker;
            
            try
            {
                while (!worker.CancellationPending && _socketClosing == false)
                {
                    // A remote close is recorded as the reason and ends the loop at the next
                    // condition check.
                    if (_socket.SocketConnected() == false)
                    {
                        _disconnectReason = "Closed by Remote Host";
                        _socketClosing = true;
                    }
                    else
                    {
                        activeConnection = true;

                        #region incoming messages
                        
                        // Read data into a buffer
                        int rec = 0;
                        activeConnection = _socket.Receive(ref recBuffer, ref rec);

                        // A failed receive is only reported; the loop goes on, and the connection
                        // check at the top of the next pass decides whether to stop.
                        if (activeConnection == false && NetworkErrorEvent != null)
                        {
                            NetworkErrorEvent(_socket.LastError);
                        }

                        // Check for complete messages in the buffer
                        if (rec > 0)
                        {
                            // Copy the new data to the end of the leftover data
                            byte[] tempBuffer = new byte[rec + leftoverBuffer.Length];
                            // Example: 12 leftover bytes and rec of 100 give a 112-byte buffer
                            // with the old bytes first, so a message split across reads is joined
                            // back in order.
                            System.Buffer.BlockCopy(leftoverBuffer, 0, tempBuffer, 0, leftoverBuffer.Length);
                            System.Buffer.BlockCopy(recBuffer, 0, tempBuffer, leftoverBuffer.Length, rec);

                            // Check for complete messages, and save the leftovers
                            leftoverBuffer = this.CheckBufferForCompleteMessages(tempBuffer);
                        }

                        #endregion incoming messages

                        #region outgoing messages
                        
                        byte[] packet = null;
                        
                        lock (_lockObject)
                        {
                            if (_sendPacketsQueue.Count > 0)
                            {
                                // Only one packet leaves per pass, so a long queue drains over
                                // several passes.
                                packet = _sendPacketsQueue.Dequeue();
                            }
                        
                        }
                        activeConnection = true;
                        if (packet != null)
                        {
                            // A failed send drops that packet after reporting the socket's error.
                            activeConnection = _socket.Send(packet);
                        }                        

                        if (activeConnection == false && NetworkErrorEvent != null)
                        {
                            NetworkErrorEvent(_socket.LastError);
                        }

                        #endregion outgoing messages
                        
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                // OutOfMemoryException gets its own code; every other exception is recorded as
                // E2001 with its message.
                _disconnectReason = "[E2002] Out of memory";
            }
            catch (Exception ex)
            {
                _disconnectReason = "[E2001] Exception: " + ex.Message;
            }


            Close(_disconnectReason);
        }

        /// <summary>
        /// Dispatches every complete message in the buffer and returns the unconsumed tail as the
        /// new leftovers. ASCII decoding gives one char per byte, so string indices equal byte
        /// offsets. Example: with startMessageData 40, Content-Length 10 and Attachment-Length 4,
        /// the XML is bytes 40–45, the attachment is bytes 46–49, and 50 bytes are consumed.
        /// </summary>
        private byte[] CheckBufferForCompleteMessages(byte[] buffer)
        {
            byte[] returnBuffer = null;

            try
            {
                // Offset in buffer of the first byte not yet consumed; it grows by one whole
                // message per pass.
                uint bytesRead = 0;

                // copy byte array to string for processing
                int remainingSize = buffer.Length - (int)bytesRead;
                byte[] remainingBuffer = new byte[remainingSize];
                System.Buffer.BlockCopy(buffer, (int)bytesRead, remainingBuffer, 0, remainingSize);

                returnBuffer = remainingBuffer;

                while (remainingBuffer.Length > 0)
                {
                    string s = Encoding.ASCII.GetString(remainingBuffer).ToString();

                    // buffer contained all header data
                    int headertagIndex = s.IndexOf("\n\n");
                    // No blank line yet means the header is incomplete, so the whole remainder is
                    // kept for the next read.
                    if (headertagIndex > 0)
                    {
                        int startMessageData = headertagIndex + ("\n\n".Length);

                        // Determine the length of the message data
                        headertagIndex = s.IndexOf("Content-Length: ");
                        // When a length tag search returns zero or less, an empty array is
                        // returned, so everything buffered is discarded rather than kept.
                        if (headertagIndex <= 0)
                        {
                            return new byte[0];
                        }
                        headertagIndex += ("Content-Length: ".Length);
                        int endValue = s.IndexOf("\n", headertagIndex);
                        // The value runs from the end of the tag to the next newline; a value that
                        // is not a number throws, and the catch below reports and rethrows it,
                        // which ends the connection.
                        int messageLength = Convert.ToInt32(s.Substring(headertagIndex, endValue - headertagIndex));

                        // Determine the length of the attachment data                        
                        headertagIndex = s.IndexOf("Attachment-Length: ");
                        if (headertagIndex <= 0)
                        {
                            return new byte[0];
                        }
                        headertagIndex += ("Attachment-Length: ".Length);
                        endValue = s.IndexOf("\n", headertagIndex);
                        int attachmentLength = Convert.ToInt32(s.Substring(headertagIndex, endValue - headertagIndex));

                        // Negative lengths, or an attachment longer than the whole body, also
                        // discard the buffer.
                        if (messageLength < 0 || attachmentLength < 0 || attachmentLength > messageLength)
                        {
                            return new byte[0];
                        }
                        
                        // Message Length contains the length of the entire metadata stream
                        // The metadata stream is divided into the actual message xml and any optional attachment data
                        int messagedataLength = messageLength - attachmentLength;
                        
                        // Determine if we received the entire message
                        if (messageLength > s.Length - startMessageData)
                        {
                            // The body is incomplete, so the remainder, this header included, is
                            // kept unchanged for the next read.
                            return returnBuffer;
                        }                      

                        // Make a copy of the actual message xml
                        string messageData = s.Substring(startMessageData, messagedataLength);

                        // Make a copy of the attachment data
                        byte[] attachmentData = new byte[attachmentLength];                        
                        // The attachment is copied from the raw bytes, not the string, because
                        // ASCII decoding turns bytes above 127 into '?'; its offset is bytesRead
                        // plus the position inside the remainder.
                        System.Buffer.BlockCopy(buffer, (int)bytesRead + (startMessageData + messagedataLength), attachmentData, 0, attachmentLength);

                        // Handle the message
                        this.HandleMessage(messageData, attachmentData);
                        
                        // Remove message from buffer
                        bytesRead += (uint)(startMessageData) + (uint)messageLength;
                    }
                    else
                    {
                        return returnBuffer;
                    }
                    
                    // Rebuilds the remainder after the consumed message; an empty remainder ends
                    // the loop and is returned as empty leftovers.
                    remainingSize = buffer.Length - (int)bytesRead;
                    remainingBuffer = new byte[remainingSize];
                    System.Buffer.BlockCopy(buffer, (int)bytesRead, remainingBuffer, 0, remainingSize);
                    returnBuffer = remainingBuffer;
                }
            }
            catch (Exception e)
            {
                LastError = "CheckBufferForCompleteMessages:" + e.Message;
                if (NetworkErrorEvent != null)
                {
                    NetworkErrorEvent(LastError);
                }
                // Rethrowing ends the worker loop, which closes the connection.
                throw;
            }
            return returnBuffer;
        }

        /// <summary>
        /// Reads the message id from the type attribute of the first message element. XML that
        /// fails to load, or that lacks that element or attribute, throws; the error is reported
        /// and then rethrown to the worker.
        /// </summary>
        private void HandleMessage(string messageData, byte[] attachmentData)
        {
            try
            {
                XmlDocument xmlDataStream = new XmlDocument();
                xmlDataStream.LoadXml(messageData);
            
                XmlNodeList messageList = xmlDataStream.GetElementsByTagName(UIXMLTags.MESSAGE_TAG);
                int messageId = Convert.ToInt32(messageList[0].Attributes[UIXMLTags.TYPE_TAG].Value);      
                HandleMessageCallback callback;
                lock (_messageCallbacks)
                {
                    // Looked up under the same lock that RegisterForMessage and Close use.
                    _messageCallbacks.TryGetValue(messageId, out callback);
                }
                if (callback != null)
                {
                    // The callback gets the raw XML text and attachment on the worker thread,
                    // outside the lock. Message types with no registered callback are dropped.
                    callback(messageData, attachmentData);
                }  
            } 
            catch (Exception e)
            {
                LastError = "HandleMessage:" + e.Message;
                if (NetworkErrorEvent != null)
                {
                    NetworkErrorEvent(LastError);
                }
                throw;
            }          
        }
        #endregion Private Methods

    }
}
