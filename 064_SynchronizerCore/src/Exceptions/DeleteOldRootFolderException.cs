/*
 * Exception for a failure to delete the old root folder, with an optional inner exception.
 */
using System;

namespace Synchronizer.Core.Exceptions
{
    public class DeleteOldRootFolderException : Exception
    {
        public DeleteOldRootFolderException(string message) : base(message)
        {
        }


        public DeleteOldRootFolderException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
