using System;

namespace NativeWrappers.FileOperation.Exceptions
{
    /// <summary>
    /// A shell file operation failed; HResult is the shell's result code.
    /// </summary>
    public class ShellOperationException : Exception
    {
        public ShellOperationException(string message, int hResult) : base(message)
        {
            HResult = hResult;
        }
    }

    public static class ShellOperationExceptionExtensions
    {
        private const int AccessDenied = unchecked((int)0x80070005);
        private const int SharingViolation = unchecked((int)0x80070020);

        public static bool IsNoAccess(this ShellOperationException exception) => exception.HResult == AccessDenied;

        /// <summary>
        /// Another process has the item open.
        /// </summary>
        public static bool IsSharingViolation(this ShellOperationException exception) => exception.HResult == SharingViolation;
    }
}
