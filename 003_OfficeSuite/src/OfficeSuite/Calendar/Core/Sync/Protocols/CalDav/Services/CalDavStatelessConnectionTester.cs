/*
 * Tests whether a CalDAV server can be reached by sending a current-user-principal request to the
 * server address in the account settings. ConnectAsync returns that request's task unchanged, so
 * success or failure shows only through how the task completes, and the response content is never
 * read.
 */
namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services;

using OfficeSuite.Calendar.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

public class CalDavStatelessConnectionTester : IStatelessConnectionTester
{
    private readonly IHttpRequestExecutor requestExecutor;

    private readonly IAccountSettingsService accountSettingsService;

    public CalDavStatelessConnectionTester(
        IAccountSettingsService accountSettingsService,
        IHttpRequestExecutor requestExecutor)
    {
        this.requestExecutor = requestExecutor;
        this.accountSettingsService = accountSettingsService;
    }

    private Task GetCurrentUserPrincipalResponse(CancellationToken cancellationToken)
    {
        // The address is read from settings on each call. A missing or malformed value makes the
        // Uri constructor throw right away, before any task exists, because this method is not
        // async.
        var x = this.requestExecutor.ExecuteAsync(
            new CurrentUserPrincipalRequest(new Uri(this.accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarServerAddress)!)),
            cancellationToken);
        return x;
    }

    public Task ConnectAsync(CancellationToken cancellationToken)
    {
        return this.GetCurrentUserPrincipalResponse(cancellationToken);
    }
}
