using System;

namespace OfficeSuite.Mail.Core.Exceptions
{
    /// <summary>
    /// The server's certificate was not trusted.
    /// </summary>
    public class CertificateValidationFailedException : Exception
    {
        public CertificateValidationFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
