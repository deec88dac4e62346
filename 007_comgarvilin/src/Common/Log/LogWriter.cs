using System;

namespace com.garvilin.Common.Log
{
    /// <summary>
    /// The program's log. A message is written when its level is at or above Level.
    /// </summary>
    public abstract class LogWriter
    {
        /// <summary>
        /// Names that share a value are the spellings the libraries use for one severity.
        /// </summary>
        public enum LogLevel
        {
            Trace = 1,
            Verbose = 2,
            Debug = 3, DEBUG = 3,
            Info = 4, INFO = 4, info = 4, NORMAL = 4, typeInfo = 4,
            Important = 5, System = 5,
            Warning = 6, WARNING = 6, WARN = 6, warning = 6, LOG_WARN = 6,
            Error = 7, ERROR = 7, error = 7, ERR = 7, typeError = 7, LOG_ERROR = 7, FAULT = 7,
            Fatal = 8,
        }

        public static LogWriter Instance { get; set; }

        public LogLevel Level { get; set; } = LogLevel.Error;

        public abstract void Out(string message, LogLevel level);

        public void Out(string message)
        {
            Out(message, LogLevel.Info);
        }

        public void StackTrace(Exception e, LogLevel level = LogLevel.Error)
        {
            Out(e.ToString(), level);
        }

        protected bool IsOut(LogLevel level)
        {
            return level >= Level;
        }
    }
}
