/*
 * Builds one trace entry from the exception's type name, message, stack trace and inner exception,
 * then passes it to DebugUtils.Trace; the surrounding try/catch keeps any failure here from
 * reaching the caller.
 */
using System;

namespace Utils
{
    public static class ExceptionUtils
    {
        /// <summary>Records the exception in the debug trace and returns. Never throws, shows no UI.</summary>
        public static void ReportProblem(Exception ex)
        {
            try
            {
                if (ex == null)
                    return;
                string text = "EXCEPTION " + ex.GetType().FullName + ": " + ex.Message;
                if (ex.StackTrace != null)
                    text += Environment.NewLine + ex.StackTrace;
                // The inner exception's own ToString supplies its type, message and stack trace.
                if (ex.InnerException != null)
                    text += Environment.NewLine + "Inner: " + ex.InnerException;
                DebugUtils.Trace(text);
            }
            catch (Exception)
            {
            }
        }
    }
}
