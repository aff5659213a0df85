using System.Threading;

namespace OfficeSuite.Protocols.Http.Exceptions
{
    /// <summary>
    /// Use to indicate that back-end services denied permission to the resource/request.
    /// In other context this might have meant a UnauthorizedAccessException. Now can be used to denote
    /// that the service reached through HTTP came back with status code 403 Forbidden.
    /// </summary>
    public class RequestForbiddenException
        : ConnectionInterruptedException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RequestForbiddenException(CancellationToken cancellationToken)
        : base("Error 403. Forbidden.", cancellationToken)
        {
        }
    }
}
