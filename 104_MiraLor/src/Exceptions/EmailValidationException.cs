/*
 * Exception that only passes its message on to the base Exception.
 */
using System;

namespace MiraLor.Exceptions;

public class EmailValidationException : Exception
{
    public EmailValidationException(string message)
        : base(message)
    {
    }
}
