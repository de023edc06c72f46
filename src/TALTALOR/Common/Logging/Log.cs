/*
 * Writes log lines to standard error, each with a local timestamp, the category's enum name, the
 * source and the message. WriteIfEnabled applies no filter and writes every call.
 */
using System;

namespace TALTALOR.Common.Logging
{
    public enum LogCategory
    {
        ERROR,
        Error,
        Debug,
        Info,
        DebugAndFile
    }

    public static class Log
    {
        /// <summary>
        /// Writes one line (time, category, source, message) to standard error.
        /// </summary>
        public static void Write(LogCategory category, string source, string message)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + category + "] " + source + ": " + message);
        }

        public static void WriteIfEnabled(LogCategory category, string source, string message)
        {
            Write(category, source, message);
        }
    }
}
