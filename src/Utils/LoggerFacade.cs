using System;
using System.Diagnostics;
using System.IO;

namespace Talrotro.Api.FavoriteFieldsProxyService.Utils
{
    public sealed class LoggerFacade
    {
        private static TraceLevel _logTraceLevel;
        public static TraceLevel LogTraceLevel
        {
            get { return _logTraceLevel; }
            set { _logTraceLevel = value; }
        }
        private static string _logResource;
        public static string LogResource
        {
            get { return _logResource; }
            set { _logResource = value; }
        }
        /// <summary>
        /// Just a smidgeon of patience - this is a straight-forward implementation of the impossible task
        /// of thread safe logging ...
        /// </summary>
        private static readonly object _logLock = new Object();
        /// <summary>
        /// 
        /// </summary>
        /// <param name="traceLevel"></param>
        /// <param name="logResource"></param>
        /// <param name="msg"></param>
        /// <param name="args"></param>
        public static void SafeWrite(TraceLevel traceLevel, String logResource, String msg, params object[] args)
        {
            // The level is checked before formatting, so a message that will be dropped never pays
            // for String.Format. A bad format string is swallowed.
            if (traceLevel > _logTraceLevel) return;
            try
            {
                SafeWrite(traceLevel, logResource, String.Format(msg,args));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="traceLevel"></param>
        /// <param name="logResource"></param>
        /// <param name="msg"></param>
        public static void SafeWrite(TraceLevel traceLevel, String logResource, String msg)
        {
            try
            {
                // Levels run Off < Error < Warning < Info < Verbose, so only messages at or below
                // the configured level are written. The default level, Off, writes nothing except
                // Off-level calls.
                if (traceLevel > _logTraceLevel) return;
                // One static lock serializes appends within this process only. Another process
                // writing the same file can still make the append fail, and that failure is
                // swallowed.
                lock (_logLock)
                {
                    // AppendAllText fails if the log folder does not exist, and the entry is then
                    // silently lost.
                    File.AppendAllText(logResource, string.Format("{0} [{1}] {2}{3}",TimeStamp,traceLevel.ToString(),msg,System.Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // Bit me
            }
        }

        /// <summary>
        /// Writes the message and the exception to LogResource
        /// </summary>
        /// <param name="traceLevel"></param>
        /// <param name="msg"></param>
        /// <param name="ex"></param>
        public static void SafeWrite(TraceLevel traceLevel, String msg, Exception ex)
        {
            SafeWrite(traceLevel, _logResource, msg + ": " + ex);
        }

        public static string TimeStamp
        { 
            // Only the time of day is recorded, in the form <HH:MM:SS:mmm>, so entries from
            // different days cannot be told apart.
            get { System.DateTime dt = DateTime.Now; return (string.Format("<{0,2:00}:{1,2:00}:{2,2:00}:{3,3:000}>", dt.Hour,dt.Minute,dt.Second,dt.Millisecond));}
        }
    }
}
