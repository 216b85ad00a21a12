using System.Collections.Generic;

namespace Taldavex.Logger
{
    /// <summary>
    /// The context's logger: passes each entry on to the loggers registered for its level. It
    /// writes nothing until a logger is registered.
    /// </summary>
    public class LoggerAdapter : Logger
    {
        private struct Sink
        {
            public Logger mLogger;
            public LogLevel mLevel;
        }

        // Replaced, never changed, so other threads can log while a logger is registered.
        private Sink[] mSinks = new Sink[0];

        public LoggerAdapter(string version, string localname)
        {
        }

        /// <summary>
        /// Sends entries of level and above to logger.
        /// </summary>
        public void Register(Logger logger, LogLevel level)
        {
            var sinks = new List<Sink>(mSinks);
            sinks.Add(new Sink { mLogger = logger, mLevel = level });
            mSinks = sinks.ToArray();
        }

        protected override bool IsLogged(LogLevel level)
        {
            foreach (var sink in mSinks)
            {
                if (level >= sink.mLevel)
                    return true;
            }
            return false;
        }

        public override void WriteLog(LogData logData)
        {
            foreach (var sink in mSinks)
            {
                if (logData.mLevel >= sink.mLevel)
                    sink.mLogger.WriteLog(logData);
            }
        }
    }
}
