using OfficeSuite.Calendar.Common.DataTransfer;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

public interface ICalendarConnectionTester
{
    /// <summary>
    /// Tests connection to specified HTTP CalDav server.
    /// </summary>
    /// <param name="host">Host name.</param>
    /// <param name="username">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>Whether the connection was successfully established.</returns>
    Task<ConnectionTestResult> TestBasicConnection(string host, string username, string password, CancellationToken cancellationToken = default);
    /// <summary>
    /// Token-based counterpart of TestBasicConnection, returning the same result type.
    /// </summary>
    Task<ConnectionTestResult> TestOAuthConnection(string host, string token, CancellationToken cancellationToken = default);
}
