/*
 * Message-only exception that keeps all of System.Exception's behavior unchanged.
 */
using System;

namespace MiraLor.Exceptions;

public class EmailInvalidException : Exception
{
    public EmailInvalidException(string message)
        : base(message)
    {
    }
}
