using System;

namespace QuareFen.Ipc
{
    /// <summary>
    /// A call over a pipe failed: the pipe broke (the IOException is the inner exception), could
    /// not be connected, or the service threw on the other end.
    /// </summary>
    public class IpcException : Exception
    {
        public IpcException(string message)
            : base(message)
        {
        }

        public IpcException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
