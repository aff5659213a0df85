/*
 * Checks that a CardDAV server can be reached. It reads the server address from the account
 * settings and sends a current-user-principal request through the HTTP request executor.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services;

public class CardDavStatelessConnectionTester : IStatelessConnectionTester
{
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly IAccountSettingsService accountSettingsService;

    public CardDavStatelessConnectionTester(
        IAccountSettingsService accountSettingsService,
        IHttpRequestExecutor requestExecutor)
    {
        this.requestExecutor = requestExecutor;
        this.accountSettingsService = accountSettingsService;
    }

    /// <summary>
    /// The address is read again on every call, so a changed setting affects the next test without
    /// creating a new tester.
    /// </summary>
    private Task GetCurrentUserPrincipalResponse(CancellationToken cancellationToken)
    {
        string url = accountSettingsService.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsServerAddress);
        // new Uri throws if the stored address is null or not an absolute URI. That exception
        // comes out of the call before any task is returned.
        var request = new CurrentUserPrincipalRequest(new Uri(url));

        // The parsed principals are never read here. The caller only sees whether the returned
        // task completes or faults.
        return requestExecutor.ExecuteAsync<IEnumerable<CurrentUserPrincipal>>(request, cancellationToken);
    }

    /// <summary>
    /// The test passes when the request succeeds. HTTP and authentication failures reach the caller
    /// through the task.
    /// </summary>
    public Task ConnectAsync(CancellationToken cancellationToken)
    {
        return GetCurrentUserPrincipalResponse(cancellationToken);
    }
}
