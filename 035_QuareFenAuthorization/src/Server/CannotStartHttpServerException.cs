/*
 * HttpServer throws this exception when none of its candidate loopback ports could be started.
 */
using System;
namespace QuareFen.Authorization.Server
{
    public class CannotStartHttpServerException : Exception
    {
        public CannotStartHttpServerException() { }

        public CannotStartHttpServerException(string message) : base(message) { }

        public CannotStartHttpServerException(string message, Exception inner) : base(message, inner) { }
    }
}
