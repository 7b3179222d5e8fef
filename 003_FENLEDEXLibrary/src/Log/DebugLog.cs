using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace FENLEDEX.Library.Log
{
    /// <summary>
    /// Writes the app's log lines through System.Diagnostics. Start, End and Verbose go to Debug
    /// (debug builds only); Info and Error go to Trace, so they reach the trace listeners in every
    /// build. Each line names the sender's type, the calling member, the file and the line.
    /// </summary>
    public static class DebugLog
    {
        public static void Start(object sender, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Debug.WriteLine(Format("START", sender, "", sourceFilePath, sourceLineNumber, memberName));
        }

        public static void End(object sender, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Debug.WriteLine(Format("END", sender, "", sourceFilePath, sourceLineNumber, memberName));
        }

        public static void Verbose(object sender, string message, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0, [CallerMemberName] string memberName = "")
        {
            Debug.WriteLine(Format("VERBOSE", sender, message, sourceFilePath, sourceLineNumber, memberName));
        }

        public static void Info(object sender, string message, [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0, [CallerMemberName] string memberName = "")
        {
            Trace.WriteLine(Format("INFO", sender, message, sourceFilePath, sourceLineNumber, memberName));
        }

        /// <summary>
        /// The exception may be null, when only the message is to be logged as an error.
        /// </summary>
        public static void Error(object sender, Exception exception, string message = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0, [CallerMemberName] string memberName = "")
        {
            string text = message ?? "";
            if (exception != null)
            {
                text = string.IsNullOrEmpty(text) ? exception.ToString() : text + Environment.NewLine + exception;
            }
            Trace.WriteLine(Format("ERROR", sender, text, sourceFilePath, sourceLineNumber, memberName));
        }

        private static string Format(string level, object sender, string message, string sourceFilePath, int sourceLineNumber, string memberName)
        {
            string senderName = sender == null ? "-" : sender.GetType().Name;
            string fileName = string.IsNullOrEmpty(sourceFilePath) ? "" : Path.GetFileName(sourceFilePath.Replace('\\', '/'));
            string line = string.Format("[{0}] {1:HH:mm:ss.fff} {2}.{3} ({4}:{5})", level, DateTime.Now, senderName, memberName, fileName, sourceLineNumber);
            return string.IsNullOrEmpty(message) ? line : line + " " + message;
        }
    }
}
