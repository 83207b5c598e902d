using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Utils
{
    /// <summary>
    /// The debug trace log. Every line goes to System.Diagnostics.Trace; while LogToFile is set
    /// (UtilityForms.FormLogDebugTracesConf turns it on/off), it is also appended to LogFilePath.
    /// </summary>
    public static class DebugUtils
    {
        private static readonly object _lock = new object();

        public static bool LogToFile { get; set; }

        public static string LogFilePath { get; set; } = Path.Combine(Path.GetTempPath(), "SMP2_reader_debug_trace.log");

        /// <summary>
        /// Appends one line. Without args the text is used verbatim (it may contain braces).
        /// Never throws.
        /// </summary>
        public static void Trace(string format, params object[] args)
        {
            try
            {
                string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + Thread.CurrentThread.ManagedThreadId + "] " + text;
                lock (_lock)
                {
                    System.Diagnostics.Trace.WriteLine(line);
                    if (LogToFile && !string.IsNullOrEmpty(LogFilePath))
                        File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A trace must never break the caller.
            }
        }
    }
}
