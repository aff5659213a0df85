using System;

namespace MiraLor.FileSavers.Exeptions
{
    /// <summary>
    /// Thrown when the lock that keeps an open document from being written by others cannot be
    /// taken on its file.
    /// </summary>
    public class AcquireFileLockException : Exception
    {
        public AcquireFileLockException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
