/*
 * Exception for invalid server file or directory names. Names keeps the offending names alongside
 * the message.
 */
using System;
using System.Collections.Generic;

namespace Synchronizer.Core.Exceptions
{
    public class InvalidServerFileOrDirectoryNameException : Exception
    {
        public InvalidServerFileOrDirectoryNameException(IEnumerable<string> names, string message)
            : base(message)
        {
            this.Names = names;
        }

        public IEnumerable<string> Names { get; }
    }
}
