using System;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Framework;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Mail.Wpf.Messages;

namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
    /// <summary>
    /// Drives the connection-check step of the account wizard. StartConnectionTest shows a
    /// trying-to-connect message and can, after a delay, reveal the advanced option with a
    /// still-trying message. StartAuthenticateTest switches to the authorization message and hides
    /// that option again. AdvancedCommand and OnContinue send AccountWizardChangeStepRequest
    /// messages through the messenger, and NeedHelpCommand opens the help page.
    /// </summary>
    public class AccountWizardConnectViewModel : ViewModelBase, IAccountViewModel
    {
        private const int WaitBeforeShowAdvancedMilliseconds = 5000;
        private readonly ILogger logger;
        private const string NeedHelpUri = "https://help.example/mail-account-setup";
        private bool showAdvanced;
        private ConnectMessageEnum message;

        public RelayCommand AdvancedCommand { get; }

        public AccountWizardConnectViewModel(IMessageBroker messageBroker, ILogger logger)
        {
            // The broker is cast to MVVM Light's IMessenger, so a broker that does not implement
            // it throws InvalidCastException here.
            MessengerInstance = (IMessenger)messageBroker;
            this.logger = logger;

            AdvancedCommand = new RelayCommand(ExecuteAdvanced);

            NeedHelpCommand = new RelayCommand(NeedHelp);
        }

        public RelayCommand NeedHelpCommand { get; set; }

        private void ExecuteAdvanced()
        {
            // The IsAdvancedSettingsRequest flag marks this request as a move to advanced settings
            // rather than an ordinary next step from Connect.
            MessengerInstance.Send<AccountWizardChangeStepRequest>(new AccountWizardChangeStepRequest()
            {
                WizardStep = WizardView.Connect,
                IsNext = true,
                IsAdvancedSettingsRequest = true
            });
        }

        private void NeedHelp()
        {
            try
            {
                // Process.Start is given a web address, which the shell opens in the default
                // handler.
                System.Diagnostics.Process.Start(NeedHelpUri);
            }
            catch (Exception exc)
            {
                logger.LogException(exc);
                // The exception is logged first and then rethrown, so the caller still receives
                // the failure.
                throw;
            }
        }

        public bool ShowAdvanced
        {
            get => showAdvanced;
            set
            {
                showAdvanced = value;
                RaisePropertyChanged(() => ShowAdvanced);
            }
        }

        public ConnectMessageEnum Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Returns at once without a task to await. When shouldShowAdvanced is true and the token
        /// is not cancelled, ShowAdvanced becomes true and Message becomes StillTrying after 5000
        /// ms. When it is false, only the TryingToConnect message is set.
        /// </summary>
        public void StartConnectionTest(bool shouldShowAdvanced, CancellationToken cancellationToken = default (CancellationToken))
        {
            // If the token is already cancelled before the delegate starts, the task ends Canceled
            // rather than Faulted, so the logging continuation does not run.
            Task.Run(async () =>
            {
                Message = ConnectMessageEnum.TryingToConnect;
                if (shouldShowAdvanced)
                {
                    try
                    {
                        // A cancelled delay throws TaskCanceledException, which is caught below so
                        // that ShowAdvanced and the message keep their earlier values.
                        await Task.Delay(WaitBeforeShowAdvancedMilliseconds, cancellationToken);
                        ShowAdvanced = true;
                        Message = ConnectMessageEnum.StillTrying;
                    }
                    catch (TaskCanceledException e)
                    {
                        //task was cancelled. Do nothing;
                        return;
                    }
                }
            }, cancellationToken).ContinueWith(t =>
            {
                // Runs only when the background work faulted; t.Exception is the
                // AggregateException that wraps the error.
                logger.LogException(t.Exception);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public void StartAuthenticateTest()
        {
            // Message changes before ShowAdvanced is cleared, so a pending advanced hint from
            // StartConnectionTest is hidden once authorization testing begins.
            Message = ConnectMessageEnum.TestingAuthorization;
            ShowAdvanced = false;
        }

        protected void OnContinue()
        {
            MessengerInstance.Send<AccountWizardChangeStepRequest>(new AccountWizardChangeStepRequest()
            {
                WizardStep = WizardView.Finished,
                IsNext = true
            });
        }

        public void Back()
        {
            //Do nothing
        }

        public void Continue()
        {
            //Do nothing
        }
    }
}
