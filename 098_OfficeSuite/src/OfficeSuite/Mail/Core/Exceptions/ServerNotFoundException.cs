using System;

namespace OfficeSuite.Mail.Core.Exceptions
{
    /// <summary>
    /// The server, or the service at its address, was not found.
    /// </summary>
    public class ServerNotFoundException : Exception
    {
        public ServerNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
