// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): writes through the log4net logger named after a class.
using log4net;

namespace Telvonex.Core.Logging
{
    internal class ClassLog : ILog
    {
        private readonly log4net.ILog logger;

        // Internal, so that the container's scan leaves it out: Log.Create makes it.
        internal ClassLog(string name)
        {
            this.logger = LogManager.GetLogger(name);
        }

        public void Debug(string format, params object[] args)
        {
            if (this.logger.IsDebugEnabled)
            {
                this.logger.Debug(Log.Format(format, args));
            }
        }

        public void Info(string format, params object[] args)
        {
            if (this.logger.IsInfoEnabled)
            {
                this.logger.Info(Log.Format(format, args));
            }
        }

        public void Trace(object message)
        {
            if (this.logger.Logger.IsEnabledFor(log4net.Core.Level.Trace))
            {
                this.logger.Logger.Log(typeof(ClassLog), log4net.Core.Level.Trace, message, null);
            }
        }

        public void Trace(System.Func<string> message)
        {
            if (this.logger.Logger.IsEnabledFor(log4net.Core.Level.Trace))
            {
                this.logger.Logger.Log(typeof(ClassLog), log4net.Core.Level.Trace, message(), null);
            }
        }
    }
}
