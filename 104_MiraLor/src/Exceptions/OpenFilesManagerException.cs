using System;

namespace MiraLor.Exceptions
{
    /// <summary>
    /// Exception thrown by OpenFilesManager when file operations fail
    /// </summary>
    [Serializable]
    internal class OpenFilesManagerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the OpenFilesManagerException class
        /// </summary>
        public OpenFilesManagerException() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OpenFilesManagerException class with a specified error message
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public OpenFilesManagerException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the OpenFilesManagerException class with a specified error message and inner exception
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        /// <param name="inner">The exception that is the cause of the current exception</param>
        public OpenFilesManagerException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
