using System;
using System.Diagnostics;

namespace QfmCommon.Utilities
{
    /// <summary>
    /// Writes the log through System.Diagnostics.Trace, so that the calling program chooses where
    /// it goes by the trace listeners it adds.
    /// </summary>
    public static class QfmLogger
    {
        public static void LogMessage(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void LogErrorMessage(string message)
        {
            Trace.TraceError(message);
        }

        public static void LogException(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
