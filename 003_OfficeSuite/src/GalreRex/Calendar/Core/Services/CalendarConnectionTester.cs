/*
 * Checks whether a calendar server is reachable and accepts the given credentials. It sends one
 * current-user-principal request, authenticated by either basic credentials or an OAuth token, and
 * reports the outcome in a ConnectionTestResult instead of throwing. Both public methods only
 * build the matching authentication provider and share one private test routine.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Calendar.Core.Services;

internal class CalendarConnectionTester : ICalendarConnectionTester
{
    private readonly ILogger logger;
    private readonly Func<IAuthenticationProvider, IHttpRequestExecutor> httpExecutorFactory;

    public CalendarConnectionTester(ILogger logger, Func<IAuthenticationProvider, IHttpRequestExecutor> httpExecutorFactory)
    {
        this.logger = logger;
        this.httpExecutorFactory = httpExecutorFactory;
    }

    public async Task<ConnectionTestResult> TestBasicConnection(string host, string username, string password, CancellationToken cancellationToken = default)
    {
        return await TestConnection(host, new BasicAuthenticationProvider(username, password), cancellationToken);
    }

    public async Task<ConnectionTestResult> TestOAuthConnection(string host, string token, CancellationToken cancellationToken = default)
    {
        // The lambda captures the token, so the provider returns the same token each time it is
        // asked.
        return await TestConnection(host, new OAuthAuthenticationProvider(() => token), cancellationToken);
    }

    private async Task<ConnectionTestResult> TestConnection(string host, IAuthenticationProvider authenticationProvider, CancellationToken cancellationToken)
    {
        var result = new ConnectionTestResult();

        try
        {
            // A new executor is built for every test from the given provider, so no state is
            // shared between tests.
            var httpExecutor = httpExecutorFactory.Invoke(authenticationProvider);
            // The Uri is built inside the try block, so a malformed host ends in the general catch
            // with its message as the error.
            var principalRequest = new CurrentUserPrincipalRequest(new Uri(host));
            var principalResult = await httpExecutor.ExecuteAsync(principalRequest, cancellationToken);

            // Success is set only when the request returns without throwing. The response itself
            // is not examined.
            result.IsSuccessful = true;
        }
        catch (Exception ex) when (ex is HttpNotFoundException or HttpException or ConnectionDisconnectedException)
        {
            logger.LogError($"{nameof(CalendarConnectionTester)}.{nameof(TestConnection)} failed with: {ex.Message}");
            result.Error = ex.Message;
        }
        catch (ConnectionAuthenticationException ex)
        {
            logger.LogInfo($"{nameof(CalendarConnectionTester)}.{nameof(TestConnection)} failed with: {ex.Message}");
            result.Error = ex.Message;
            // Marking this as an authentication error lets the caller tell rejected credentials
            // apart from connection problems.
            result.IsAuthenticationError = true;
        }
        catch (RequestForbiddenException ex)
        {
            logger.LogInfo($"{nameof(CalendarConnectionTester)}.{nameof(TestConnection)} failed with: {ex.Message}");
            result.Error = ex.Message;
            // A forbidden response is reported the same way as a failed login.
            result.IsAuthenticationError = true;
        }
        catch (OperationCanceledException)
        {
            // A cancelled test leaves Error unset and reports only the cancellation.
            result.IsCancelled = true;
            result.IsSuccessful = false;
        }
        catch (Exception ex)
        {
            // Any other exception still produces a result with its message, so the test method
            // itself does not throw.
            logger.LogInfo($"{nameof(CalendarConnectionTester)}.{nameof(TestConnection)} failed: {ex.Message}");
            result.Error = ex.Message;
        }

        return result;
    }
}
