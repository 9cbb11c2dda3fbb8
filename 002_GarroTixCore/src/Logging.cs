/*
 * Keeps a process-wide log level, starting at WARN, alongside public per-level callbacks that
 * share one string-message delegate type.
 */
using System;

namespace GarroTix.Core
{
    [Obsolete]
    public static class Logging
    {
        /// <summary>
        /// Public static fields, so any caller can assign or replace a handler directly.
        /// </summary>
        public static OnLogMessageDelegate onDebug;
        public static OnLogMessageDelegate onInfo;
        public static OnLogMessageDelegate onWarn;
        public static OnLogMessageDelegate onError;

        public delegate void OnLogMessageDelegate(string message);

        static LogLevel currentLogLevel = LogLevel.WARN;
        public static LogLevel CurrentLogLevel
        {
            get { return currentLogLevel; }
            set { currentLogLevel = value; }
        }

        public static void Log(String message){}
        public static void Log(LogLevel level, String message){}
    }

    /// <summary>
    /// Values rise with severity from DEBUG at 0 up to NONE at 4.
    /// </summary>
    public enum LogLevel
    {
        DEBUG=0,
        INFO,
        WARN,
        ERROR,
        NONE
    }
}
