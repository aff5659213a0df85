/*
 * Exception with the three standard constructors; ExceedFilesResolver catches it around its
 * limited config refresh and then stops refreshing for good.
 */
using System;

namespace Synchronizer.Core.Exceptions
{
    public class AttempLimitExceededException : Exception
    {
        public AttempLimitExceededException()
        {
        }

        public AttempLimitExceededException(string message) : base(message)
        {
        }

        public AttempLimitExceededException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
