/*
 * Checks whether a contacts server accepts given credentials by sending one current-user-principal
 * request from the DAV PropFind protocol code and turning the outcome into a ConnectionTestResult.
 * Both public methods wrap their credentials in an authentication provider and pass it to the
 * shared TestConnection, which builds a request executor through the injected factory. Exceptions
 * raised inside that attempt are caught and mapped onto the result's error, authentication and
 * cancellation fields instead of propagating to the caller.
 */
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Exceptions;
using System.Net.Http;

namespace OfficeSuite.Calendar.Core.Services;

internal class ContactsConnectionTester : IContactsConnectionTester
{
    private readonly ILogger logger;
    private readonly Func<IAuthenticationProvider, IHttpRequestExecutor> httpExecutorFactory;

    private static readonly HttpClient httpClient = new();

    public ContactsConnectionTester(ILogger logger, Func<IAuthenticationProvider, IHttpRequestExecutor> httpExecutorFactory)
    {
        this.logger = logger;
        this.httpExecutorFactory = httpExecutorFactory;
    }

    public async Task<ConnectionTestResult> TestBasicConnection(string host, string username, string password, CancellationToken cancellationToken = default)
    {
        BasicAuthenticationProvider authenticationProvider = new(username, password);
        return await TestConnection(host, authenticationProvider, cancellationToken);
    }

    public async Task<ConnectionTestResult> TestOAuthConnection(string host, string token, CancellationToken cancellationToken = default)
    {
        // The lambda captures token, so the provider gets back the same string each time it asks
        // for one.
        OAuthAuthenticationProvider authenticationProvider = new(() => token);
        return await TestConnection(host, authenticationProvider, cancellationToken);
    }

    private async Task<ConnectionTestResult> TestConnection(string host,
        IAuthenticationProvider authenticationProvider,
        CancellationToken cancellationToken)
    {
        // Only a request that completes without throwing marks the result successful.
        var result = new ConnectionTestResult();

        try
        {
            var executor = httpExecutorFactory(authenticationProvider);
            // A null host, or a malformed or relative one, makes the Uri constructor throw; that
            // falls through to the last catch and ends up as a plain error message.
            await executor.ExecuteAsync(new CurrentUserPrincipalRequest(new Uri(host)), cancellationToken);

            result.IsSuccessful = true;
        }
        catch (Exception err) when (err is HttpNotFoundException
                                 or HttpException
                                 or ConnectionDisconnectedException)
        {
            logger.LogError($"ContactsConnectionTester.TestConnection failed with: {err.Message}");
            result.Error = err.Message;
        }
        catch (ConnectionAuthenticationException err)
        {
            logger.LogInfo($"ContactsConnectionTester.TestConnection failed with: {err.Message}");
            result.Error = err.Message;
            result.IsAuthenticationError = true;
        }
        catch (RequestForbiddenException err)
        {
            logger.LogInfo($"ContactsConnectionTester.TestConnection failed with: {err.Message}");
            result.Error = err.Message;
            result.IsAuthenticationError = true;
        }
        catch (OperationCanceledException)
        {
            result.IsCancelled = true;
            result.IsSuccessful = false;
        }
        catch (Exception err)
        {
            logger.LogInfo($"ContactsConnectionTester.TestConnection failed: {err.Message}");
            result.Error = err.Message;
        }

        return result;
    }
}
