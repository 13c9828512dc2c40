/*
 * Appends one line per call to a log file when loggingEnabled is set. Each line carries a
 * millisecond timestamp, the managed thread id and the message.
 */
using System;
using System.IO;

namespace TelriDor.ElvoTec.OutlookConfigurator.Helpers
{
    public static class Logger
    {
        static bool loggingEnabled = false;
        /// <summary>
        /// This relative path resolves against the process's current working directory.
        /// </summary>
        static string filePath = "outlookconfigurator.log";
        public static void Log (string message)
        {
            if (loggingEnabled)
            {
                File.AppendAllText(filePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + "] " + message + Environment.NewLine);
            }
        }

        public static void Log(Exception ex)
        {
            Log(ex.ToString());
            Log(ex.Message);
            if (ex.InnerException != null)
                Log(ex.InnerException.ToString());
        } 
    }
}
