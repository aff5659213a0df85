/*
 * Serializable exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace SynchronizerApp.Exceptions;

[Serializable]
public class ImportException : Exception
{
    public ImportException(string message)
        : base(message)
    {
    }

    public ImportException(string message, Exception inner) 
        : base(message, inner)
    {
    }
}
