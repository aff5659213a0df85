/*
 * Exception type that carries only a message and an optional inner exception, adding no data or
 * behaviour beyond the base Exception class.
 */
using System;

namespace OfficeSuite.OAuth2.LocalServer
{
    public class CannotStartHttpServerException : Exception
    {
        public CannotStartHttpServerException()
        {
        }

        public CannotStartHttpServerException(string message)
            : base(message)
        {

        }

        public CannotStartHttpServerException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
