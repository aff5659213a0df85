/*
 * Checks whether the contacts server answers by sending a current-user-principal request to the
 * server address held in the account settings. Connect blocks until the request finishes and then
 * reports Connected or Disconnected to the state observer, rethrowing any failure. ConnectAsync
 * sends the same request but reports no state, so its caller sees only the returned task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

namespace OfficeSuite.Contacts.Core.Sync.CardDav
{
    public class CardDavStatelessConnectionTester : IStatelessConnectionTester
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IObserver<ContactsOperationStateChangedEventArgs> stateObserver;

        public CardDavStatelessConnectionTester(IAccountSettingsService accountSettingsService, IObserver<ContactsOperationStateChangedEventArgs> stateObserver, IHttpRequestExecutor requestExecutor)
        {
            this.requestExecutor = requestExecutor;
            this.accountSettingsService = accountSettingsService;
            this.stateObserver = stateObserver;
        }


        private Task GetCurrentUserPrincipalResponse(CancellationToken cancellationToken)
        {
            // The address is read from the settings on every call, so a changed server address
            // takes effect on the next test.
            var request = new CurrentUserPrincipalRequest(new Uri(accountSettingsService.GetValue(ContactsAccountSettingsDefinitions.ContactsServerAddress)));
            return requestExecutor.ExecuteAsync(request, cancellationToken);
        }


        public void Connect(CancellationToken cancellationToken)
        {
            try
            {
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException, so the catch and the rethrow below pass on the real error
                // type.
                GetCurrentUserPrincipalResponse(cancellationToken).GetAwaiter().GetResult();
                stateObserver.OnNext(new ContactsOperationStateChangedEventArgs { State = ContactsOperationState.Connected });
            }
            catch
            {
                // The bare catch also receives cancellation, so a cancelled test is reported as
                // Disconnected too, and then rethrown.
                stateObserver.OnNext(new ContactsOperationStateChangedEventArgs { State = ContactsOperationState.Disconnected });
                throw;
            }
        }


        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            // Any exception from building the Uri is thrown here synchronously, because this
            // method is not async; request failures arrive through the returned task instead.
            return GetCurrentUserPrincipalResponse(cancellationToken);
        }
    }
}
