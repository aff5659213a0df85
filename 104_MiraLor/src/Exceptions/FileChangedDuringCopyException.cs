using System;

namespace MiraLor.Exceptions
{
    /// <summary>
    /// Represents an exception thrown when a file is modified during a copy operation.
    /// </summary>
    public class FileChangedDuringCopyException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileChangedDuringCopyException"/> class.
        /// </summary>
        public FileChangedDuringCopyException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileChangedDuringCopyException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FileChangedDuringCopyException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileChangedDuringCopyException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public FileChangedDuringCopyException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
