using System;
using System.Diagnostics;

namespace Taldavex.Logger
{
    public enum LogLevel
    {
        Silly,
        Verbose,
        Debug,
        Benchmark,
        Info,
        Notice,
        Warning,
        Error,
        Critical,
        Alert,
        Disaster,
    }

    /// <summary>
    /// Where a log call came from.
    /// </summary>
    public struct DebugInfo
    {
        public string mFile;
        public int mLine;
        public int mColumn;
        public string mMethod;
    }

    public class LogData
    {
        public LogLevel mLevel;
        public DateTime mTime;
        public string mText;
        public DebugInfo mDebug;
    }

    /// <summary>
    /// A log sink: the level methods build a LogData and hand it to WriteLog. Text is formatted
    /// with the arguments only when there are some, so a message holding braces is kept as is.
    /// </summary>
    public abstract class Logger
    {
        public abstract void WriteLog(LogData logData);

        /// <summary>
        /// Whether a message of this level would be written at all.
        /// </summary>
        protected virtual bool IsLogged(LogLevel level)
        {
            return true;
        }

        private void Log(LogLevel level, string format, object[] args)
        {
            if (!IsLogged(level))
                return;

            // Frame 0 is this method and frame 1 the level method, so frame 2 is the caller.
            var frame = new StackFrame(2, true);
            var method = frame.GetMethod();
            WriteLog(new LogData
            {
                mLevel = level,
                mTime = DateTime.Now,
                mText = args != null && args.Length > 0 ? string.Format(format, args) : format,
                mDebug = new DebugInfo
                {
                    mFile = frame.GetFileName(),
                    mLine = frame.GetFileLineNumber(),
                    mColumn = frame.GetFileColumnNumber(),
                    mMethod = method != null ? method.DeclaringType + "." + method.Name : null,
                },
            });
        }

        public void Silly(string format, params object[] args)
        {
            Log(LogLevel.Silly, format, args);
        }

        public void Verbose(string format, params object[] args)
        {
            Log(LogLevel.Verbose, format, args);
        }

        public void Debug(string format, params object[] args)
        {
            Log(LogLevel.Debug, format, args);
        }

        public void Info(string format, params object[] args)
        {
            Log(LogLevel.Info, format, args);
        }

        public void Notice(string format, params object[] args)
        {
            Log(LogLevel.Notice, format, args);
        }

        public void Warn(string format, params object[] args)
        {
            Log(LogLevel.Warning, format, args);
        }

        public void Error(string format, params object[] args)
        {
            Log(LogLevel.Error, format, args);
        }

        public void Alert(string format, params object[] args)
        {
            Log(LogLevel.Alert, format, args);
        }

        public void Exception(Exception ex)
        {
            Log(LogLevel.Error, ex.ToString(), null);
        }
    }
}
