/*
 * Exception with the three usual constructors: no arguments, a message, and a message with an
 * inner exception kept as InnerException.
 */
using System;

namespace MiraLor.Exceptions
{
    public class FileAlreadyExistException : Exception
    {
        public FileAlreadyExistException()
        {
        }

        public FileAlreadyExistException(string message)
            : base(message)
        {
        }

        public FileAlreadyExistException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
