namespace QfmCommon.Exceptions
{
    /// <summary>
    /// Error raised when a caller passes an argument that cannot be used.
    /// </summary>
    public class QfmArgumentException : QfmException
    {
        public QfmArgumentException(string message) : base(message)
        {
        }
    }
}
