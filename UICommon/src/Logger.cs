using System;
using System.Threading;

namespace UICommon
{
    /// <summary>
    /// Static log of the client libraries. It writes through one DataLogger, each line prefixed
    /// with the time and the thread id.
    /// </summary>
    public static class Logger
    {
        private static readonly DataLogger _dataLogger = new DataLogger();
        private static readonly object _lock = new object();

        /// <summary>
        /// Full path of the log file. Setting it starts a new, empty log there.
        /// </summary>
        public static string LogFileName
        {
            get { return _dataLogger.LogFilePathName; }
            set
            {
                lock (_lock)
                {
                    _dataLogger.LogFilePathName = value;
                    _dataLogger.InitLogFile();
                }
            }
        }

        /// <summary>
        /// Writes one line; nothing is written until LogFileName names a writeable file.
        /// </summary>
        public static void Log(string msg)
        {
            lock (_lock)
            {
                _dataLogger.Log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " ["
                                + Thread.CurrentThread.ManagedThreadId + "] " + msg);
            }
        }
    }
}
