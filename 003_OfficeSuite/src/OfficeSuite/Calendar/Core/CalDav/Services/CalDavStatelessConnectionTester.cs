/*
 * Checks that the CalDAV server can be reached by requesting the current user principal from the
 * server address held in account settings. The response is discarded. Connect blocks on that
 * request, tells the state observer Connected or Disconnected, and rethrows any failure.
 * ConnectAsync just returns the request task and reports no state.
 */
namespace OfficeSuite.Calendar.Core.CalDav.Services
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Threading;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Common;
    using OfficeSuite.Calendar.Common.Enums;
    using OfficeSuite.Calendar.Core.Enums;
    using OfficeSuite.Calendar.Core.EventArguments;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Protocols.Http;
    using OfficeSuite.Protocols.Http.Contracts;
    using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

    public class CalDavStatelessConnectionTester : IStatelessConnectionTester
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IObserver<CalendarOperationStateChangedEventArgs> stateObserver;

        public CalDavStatelessConnectionTester(
            IAccountSettingsService accountSettingsService, 
            IObserver<CalendarOperationStateChangedEventArgs> stateObserver,
            IHttpRequestExecutor requestExecutor)
        {
            this.requestExecutor = requestExecutor;
            this.accountSettingsService = accountSettingsService;
            this.stateObserver = stateObserver;
        }

        private Task GetCurrentUserPrincipalResponse(CancellationToken cancellationToken)
        {
            // new Uri throws synchronously on a null or relative address. Connect therefore
            // reports Disconnected for it, while ConnectAsync throws to its caller instead of
            // returning a faulted task.
            var request = new CurrentUserPrincipalRequest(new Uri(this.accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.CalendarServerAddress)));

            return this.requestExecutor.ExecuteAsync<IEnumerable<CurrentUserPrincipal>>(request, cancellationToken);
        }

        public void Connect(CancellationToken cancellationToken)
        {
            try
            {
                // GetAwaiter().GetResult() blocks the calling thread and rethrows the original
                // exception rather than an AggregateException.
                this.GetCurrentUserPrincipalResponse(cancellationToken).GetAwaiter().GetResult();
                this.stateObserver.OnNext(new CalendarOperationStateChangedEventArgs() { State = CalendarOperationState.Connected });
            }
            catch
            {
                this.stateObserver.OnNext(new CalendarOperationStateChangedEventArgs() { State = CalendarOperationState.Disconnected });
                // The bare throw keeps the original stack trace after Disconnected is reported.
                throw;
            }
        }

        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            return this.GetCurrentUserPrincipalResponse(cancellationToken);
        }
    }
}
