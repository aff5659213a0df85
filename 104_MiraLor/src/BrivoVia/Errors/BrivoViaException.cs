/*
 * Common base of the library's error types; its three constructors pass message and inner
 * exception straight to Exception.
 */
using System;

namespace MiraLor.BrivoVia.Errors
{
    public class BrivoViaException : Exception
    {
        public BrivoViaException()
        {
        }

        public BrivoViaException(string message)
            : base(message)
        {
        }

        public BrivoViaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
