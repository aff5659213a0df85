/*
 * Exception type that carries only a message and adds no data of its own.
 */
using System;

namespace MiraLor.Exceptions;

public class EmailDoubleCheckException : Exception
{
    public EmailDoubleCheckException(string message)
        : base(message)
    {
    }
}
