// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Logging): writes through log4net.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace Telvonex.Core.Logging
{
    public static class Log
    {
        private static readonly log4net.ILog Logger = LogManager.GetLogger("CameraCompanion");
        private static int lastContextId;

        /// <summary>
        /// A logger named after the class that calls this (its full name).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog Create()
        {
            var caller = new StackFrame(1, false).GetMethod()?.DeclaringType;
            return new ClassLog(caller != null ? caller.FullName : "CameraCompanion");
        }

        public static void Trace(string format, params object[] args)
        {
            if (Logger.Logger.IsEnabledFor(log4net.Core.Level.Trace))
            {
                Logger.Logger.Log(typeof(Log), log4net.Core.Level.Trace, Format(format, args), null);
            }
        }

        public static void Debug(string format, params object[] args)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug(Format(format, args));
            }
        }

        public static void Debug(Exception exception)
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug(exception);
            }
        }

        public static void Info(string message, params object[] args)
        {
            if (Logger.IsInfoEnabled)
            {
                Logger.Info(Format(message, args));
            }
        }

        public static void Warn(string format, params object[] args)
        {
            if (Logger.IsWarnEnabled)
            {
                Logger.Warn(Format(format, args));
            }
        }

        public static void Error(string format, params object[] args)
        {
            Logger.Error(Format(format, args));
        }

        public static void Fatal(string format, params object[] args)
        {
            Logger.Fatal(Format(format, args));
        }

        /// <summary>
        /// Runs asynchronous work in a logging context of its own: a number pushed on log4net's logical thread
        /// context stack (NDC), which flows with the work across awaits and threads.
        /// </summary>
        public static void Context(Action work)
        {
            var contextId = Interlocked.Increment(ref lastContextId);
            using (LogicalThreadContext.Stacks["NDC"].Push(contextId.ToString(CultureInfo.InvariantCulture)))
            {
                work();
            }
        }

        /// <summary>
        /// Runs asynchronous work in a logging context of its own, as <see cref="Context(Action)"/>.
        /// </summary>
        public static Task Context(Func<Task> work)
        {
            var contextId = Interlocked.Increment(ref lastContextId);
            using (LogicalThreadContext.Stacks["NDC"].Push(contextId.ToString(CultureInfo.InvariantCulture)))
            {
                return work();
            }
        }

        /// <summary>
        /// Runs asynchronous work that gives a result in a logging context of its own, as <see cref="Context(Func{Task})"/>.
        /// </summary>
        public static Task<T> Context<T>(Func<Task<T>> work)
        {
            var contextId = Interlocked.Increment(ref lastContextId);
            using (LogicalThreadContext.Stacks["NDC"].Push(contextId.ToString(CultureInfo.InvariantCulture)))
            {
                return work();
            }
        }

        internal static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }
    }
}
