/*
 * Exception type with an optional message and inner exception, passed straight to the base
 * Exception constructors.
 */
using System;

namespace Firebase.Cloud.Messaging.Exceptions
{
    public class InvalidGcmTokenException : Exception
    {
        public InvalidGcmTokenException() { }
        public InvalidGcmTokenException(string message) : base(message) { }
        public InvalidGcmTokenException(string message, Exception inner) : base(message, inner) { }
    }
}
