/*
 * A log-in-again dialog whose log-in action publishes a request to show setup and then closes with
 * a null result, leaving the setup flow to whatever handles that event.
 */
using QuareFen.Framework.Wpf.DialogService;
using SynchronizerApp.Messages;
using Synchronizer.Common.Events;

namespace SynchronizerApp.ViewModels
{
    public class SynchronizerLogInAgainViewModel : MiraLor.Controls.Dialogs.Login.LogInAgainViewModelBase
    {
        private readonly IPublisher publisher;

        public SynchronizerLogInAgainViewModel(QuareFen.BrivoVia.IBrivoViaService brivoViaService, IPublisher publisher) : base(brivoViaService)
        {
            this.publisher = publisher;
        }

        protected override void LogIn()
        {
            publisher.Publish(new ShowSetupRequestedEvent());
            RaiseRequestClose(null);
        }
    }
}
