using System;

namespace MiraLor.Exceptions
{
    /// <summary>
    /// Thrown by CustomRangeParser when a typed page range cannot be read; the message is the one
    /// the range's input shows.
    /// </summary>
    public class CustomRangeParsingException : Exception
    {
        public CustomRangeParsingException(string message)
            : base(message)
        {
        }
    }
}
