using System;

namespace MiraLor.Exceptions
{
    /// <summary>
    /// Thrown when a conversion to an office document gave no file.
    /// </summary>
    public class DocumentConversionException : Exception
    {
        public DocumentConversionException(string message)
            : base(message)
        {
        }
    }
}
