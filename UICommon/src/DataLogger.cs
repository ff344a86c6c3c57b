using System;
using System.IO;


namespace UICommon
{

    //////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Class used to log strings to a file before a robot controls view exists.
    /// There are two initialization steps to the logging process. This is because
    /// the class can be given a filename before the file actually exists.
    /// </summary>
    //////////////////////////////////////////////////////////////////////////////

    public class DataLogger : IDataLogger, IDisposable
    {
        /// <summary>
        /// InitLogFile sets this flag. Log(string) writes nothing until it is set, even when the
        /// file is writeable.
        /// </summary>
        private bool _isInitialized = false;
        private bool _isFileWriteable;
        public bool IsFileWriteable
        {
            get { return _isFileWriteable; }
            set { _isFileWriteable = value; }
        }
        /// <summary>
        /// These defaults give a usable path relative to the working directory before any setter
        /// runs.
        /// </summary>
        private string _logFileName = "logfile.txt";
        private string _directoryOfLogFile = ".";
        private string _pathName = "./logfile.txt";
        private string _reasonForFailure = "";


        public DataLogger()
        {

        }



        public DataLogger(string pathname)
        {
            LogFilePathName = pathname;
        }



        public DataLogger(string directory, string filename)
        {
            DirectoryOfLogFile = directory;
            LogFileName = filename;

        }


        /// <summary>
        /// Initializes the log by truncating any previous data and setting up the properties,
        /// e.g. isFileWriteable.
        /// </summary>
        /// <remarks>
        /// The logger cannot proceed to initialize until the directory path is known. In some
        /// cases the directory is not available at the time the logger is instantiated, so the
        /// initialization is withheld until either the directory or path are known.
        /// </remarks>
        public bool InitLogFile()
        {
            bool isLogFileWriteable = false;
            try
            {
                // Opening without append truncates any earlier log. Disposing the writer at once
                // leaves an empty file, which proves the path can be written.
                using (StreamWriter sw = new StreamWriter(_pathName, false))
                {
                }
                isLogFileWriteable = true;
            }
            catch (IOException e)
            {
                // Only an IOException is caught. Other failures, such as access denied, propagate
                // to the caller and leave the logger uninitialized.
                _reasonForFailure = e.Message;
            }
            IsFileWriteable = isLogFileWriteable;
            // This is set even when the file was not writeable, so later Log calls are silently
            // dropped instead of retried.
            _isInitialized = true;
            return isLogFileWriteable ;
        }



        /// <summary>
        /// Sets the name of the file to use for logging. If the directory is not yet
        /// known, this will suffice for those cases where logging is activated BEFORE
        /// the directory name is known.
        /// </summary>
        public string LogFileName
        {
            get { return _logFileName; }

            set {
                _logFileName = value;
                // The path is rebuilt with a backslash on each change, so the directory and file
                // name may be set in either order. For example, "C:\\logs" and "run.txt" give
                // "C:\\logs\\run.txt".
                _pathName = _directoryOfLogFile + '\\' + _logFileName;
                
}      
        }



        /// <summary>
        /// Sets the directory to be used by the logger. The directory is required
        /// to create the logging file. It may become known AFTER the file name.
        /// </summary>
        public string DirectoryOfLogFile
        {
            get { return _directoryOfLogFile; }
            set { 
                _directoryOfLogFile = value;
                // The path is recomputed from the current file name, which may still be the
                // default until LogFileName is set.
                _pathName = _directoryOfLogFile + '\\' + _logFileName;
            }
        }


        public string LogFilePathName
        {
            get { return _pathName; }
            set
            {
                _pathName = value;
                // Splitting the full path keeps the three fields consistent, so a later change to
                // only the directory or only the file name still rebuilds a matching path.
                _logFileName = Path.GetFileName(_pathName);
                _directoryOfLogFile = Path.GetDirectoryName(_pathName);
            }

        }



        public void Log(string msg)
        {
            if (!_isInitialized || !_isFileWriteable)
                return;

            // The file is reopened in append mode for every line, so no handle stays open between
            // calls.
            using (StreamWriter s = new StreamWriter(_pathName, true))
            {
                s.WriteLine(msg);
            }
        }



        public void Log(object msg)
        {
            // This overload checks only writeability, not initialization, and calls ToString on
            // msg, so a null msg throws.
            if (!_isFileWriteable)
                return;

            using (StreamWriter s = new StreamWriter(_pathName, true))
            {
                s.WriteLine(msg.ToString());
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
