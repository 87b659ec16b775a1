using System;
using System.IO;

namespace TestTio32Dll_cs
{
    /// <summary>
    /// Appends time-stamped lines to a log file. A line is written only when its level is at or
    /// below the level the log was opened with.
    /// </summary>
    public class CLog
    {
        private string fileName;
        private int logLevel;

        public CLog(string fileNameVal, int logLevelVal)
        {
            fileName = fileNameVal;
            logLevel = logLevelVal;
        }

        public void LogStr(int level, string text)
        {
            if (level <= logLevel)
                File.AppendAllText(fileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + text + Environment.NewLine);
        }
    }
}
