/*
 * Exception carrying a message plus a Suggestion string that stays settable after construction.
 */
using System;

namespace MiraLor.Exceptions;

public class EmailSuggestionException : Exception
{
    public EmailSuggestionException(string message, string suggestion)
        : base(message)
    {
        Suggestion = suggestion;
    }

    public string Suggestion { get; set; }
}
