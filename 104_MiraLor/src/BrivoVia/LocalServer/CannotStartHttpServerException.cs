/*
 * Thrown by HttpServer when no listed loopback port can be opened; constructors follow the
 * standard exception pattern, including the protected serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace MiraLor.BrivoVia.LocalServer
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

        protected CannotStartHttpServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
