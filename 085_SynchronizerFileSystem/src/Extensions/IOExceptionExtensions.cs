using System.IO;
using Synchronizer.FileSystem.Exceptions;

namespace Synchronizer.FileSystem.Extensions
{
    /// <summary>
    /// Tells the Windows errors behind an IOException apart by the low word of its HResult.
    /// </summary>
    public static class IOExceptionExtensions
    {
        private const int ErrorSharingViolation = 0x20;
        private const int ErrorLockViolation = 0x21;
        private const int ErrorHandleDiskFull = 0x27;
        private const int ErrorDiskFull = 0x70;

        /// <summary>
        /// Another process holds the file open without sharing it, or holds a lock on a part of it.
        /// </summary>
        public static bool IsFileLocked(this IOException exception)
        {
            int code = exception.HResult & 0xFFFF;
            return code == ErrorSharingViolation || code == ErrorLockViolation;
        }

        public static bool IsNotEnoughDiskSpace(this IOException exception)
        {
            int code = exception.HResult & 0xFFFF;
            return exception is NotEnoughDiskSpaceException || code == ErrorDiskFull || code == ErrorHandleDiskFull;
        }
    }
}
