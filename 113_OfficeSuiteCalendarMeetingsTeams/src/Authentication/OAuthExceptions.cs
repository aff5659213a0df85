/*
 * Defines separate exception types for distinct OAuth failure points. Each type passes its message
 * and code straight to OAuthException and adds no state of its own.
 */
using System;
using OfficeSuite.Calendar.Meetings.Teams.Exceptions;


namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    [Serializable]
    internal class OAuthContextNotFoundException : OAuthException
    {
        /// <summary>
        /// This takes an AdalStatus value rather than the integer code the sibling types use, so it
        /// relies on a base constructor that accepts AdalStatus.
        /// </summary>
        public OAuthContextNotFoundException(string message, AdalStatus status) : base(message, status) { }
    }

    [Serializable]
    internal class OAuthAcquireTokenException : OAuthException
    {
        /// <summary>
        /// The cast reinterprets the bits in the default unchecked context, so values above
        /// int.MaxValue wrap to negatives: 0x80000000 becomes -2147483648.
        /// </summary>
        public OAuthAcquireTokenException(string message, uint status) : base(message, (int)status) { }
        public OAuthAcquireTokenException(string message, int errorCode) : base(message, errorCode) { }
    }

    [Serializable]
    internal class OAuthApplyUserCredentialException : OAuthException
    {
        public OAuthApplyUserCredentialException(string message, int errorCode) : base(message, errorCode) { }
    }

    [Serializable]
    internal class OAuthContextDeserializationException : OAuthException
    {
        public OAuthContextDeserializationException(string message, int errorCode) : base(message, errorCode)
        {
        }
    }

    [Serializable]
    internal class OAuthContextCreationFailedException : OAuthException
    {
        public OAuthContextCreationFailedException(string message, int status) : base(message, status) { }
    }
}
