/*
 * Appends timestamped lines to a fixed log file and first creates its folder if needed. The
 * constructor opens the file; if that fails, both streams stay null and WriteToFile quietly drops
 * every message. CloseFile must be called to flush and release the file.
 */
using System;
using System.IO;

namespace InstallerUtility
{
    class LogFile
    {
        private const string logDir  = @"c:\temp\";
        private const string logFileName = "kbd.log";
        
        private FileStream logFile;
        private StreamWriter logFileSw;

        public LogFile()
        {
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            CreateLogFile();
        }

        public bool CreateLogFile()
        {
            try
            {
                // FileMode.Append creates the file if it is missing and keeps the lines from
                // earlier runs.
                logFile = new FileStream(logDir + logFileName, FileMode.Append, FileAccess.Write);
                logFileSw = new StreamWriter(logFile);
            }
            catch (Exception)
            {
                logFile = null;
                logFileSw = null;
                return false;
            }

            return true;
        }

        public void WriteToFile(string funcName, string message)
        {
            if (logFileSw != null)
            {
                // Example: funcName "DeleteDir" and message "x" give "[<time>][DeleteDir]x", with
                // no space before the message.
                logFileSw.WriteLine("[" + DateTime.Now + "][" + funcName + "]" + message);
            }
        }

        public void CloseFile()
        {
            if ((logFileSw != null) && (logFile != null))
            {
                logFileSw.Close();
                logFile.Close();
            }
        }

    } // class
} // namespace
