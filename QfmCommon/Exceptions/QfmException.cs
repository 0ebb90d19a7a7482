using System;

namespace QfmCommon.Exceptions
{
    /// <summary>
    /// Error raised by the file manager's libraries.
    /// </summary>
    public class QfmException : Exception
    {
        public QfmException(string message) : base(message)
        {
        }

        public QfmException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
