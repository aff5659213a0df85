/*
 * Progress screen shown while the wizard tests a new account. It shows a status message, can
 * reveal an advanced-settings option when connecting takes too long, and sends a change-step
 * request when the user asks for advanced settings. StartConnectionTest sets the trying message at
 * once and, when asked, switches after five seconds to the still-trying message and shows the
 * advanced option, unless it is cancelled first. StartAuthenticateTest switches to the
 * authorisation message and hides the advanced option again. This class does not derive from
 * AccountBaseViewModel, so it has no validation.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.App.Messages;
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardConnectViewModel : ViewModelBase, IAccountViewModel
    {
        /// <summary>
        /// 5000 ms (five seconds) must pass in StartConnectionTest before the advanced option is
        /// offered.
        /// </summary>
        const int WaitBeforeShowAdvancedMilliseconds = 5000;
        /// <summary>
        /// Help page address that NeedHelp passes to Process.Start.
        /// </summary>
        const string NeedHelpUri = "https://www.support.example/account-setup";
        ILogger logger;
        
        public AccountWizardConnectViewModel(IMessageBroker messageBroker, ILogger logger)
        {
            base.MessengerInstance = messageBroker;
            this.logger = logger;
            this.AdvancedCommand = new RelayCommand(ExecuteAdvanced);
            NeedHelpCommand = new RelayCommand(NeedHelp);
        }

        public RelayCommand NeedHelpCommand { get; set; }

        bool showAdvanced;
        public RelayCommand AdvancedCommand { get; }

        /// <summary>
        /// Sends a forward request tagged with the connect view and marked as an advanced-settings
        /// request.
        /// </summary>
        void ExecuteAdvanced()
        {
            MessengerInstance.Send(new AccountWizardChangeStepRequest()
            {
                WizardStep = WizardView.AccountWizardConnectView,
                IsNext = true,
                IsAdvancedSettingsRequest = true
            });
        }

        void NeedHelp()
        {
            try
            {
                // Process.Start hands the address to the operating system. Any failure is logged
                // and then rethrown, so the caller still receives the exception.
                Process.Start(AccountWizardConnectViewModel.NeedHelpUri);
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
                throw;
            }
        }

        public bool ShowAdvanced
        {
            get { return showAdvanced; }
            set
            {
                this.showAdvanced = value;
                RaisePropertyChanged(() => ShowAdvanced);
            }
        }

        ConnectMessageEnum message;
        public ConnectMessageEnum Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public void StartConnectionTest(bool shouldShowAdvanced, CancellationToken cancellationToken = default(CancellationToken))
        {
           // Returns at once, because the work runs on the thread pool and Message and
           // ShowAdvanced change from a background thread. If the token is already cancelled, the
           // delegate may never run and the task ends cancelled, which the OnlyOnFaulted
           // continuation ignores.
           Task.Run(async () =>
            {
                Message = ConnectMessageEnum.TryingToConnect;

                if (shouldShowAdvanced)
                {
                    try
                    {
                        // Cancelling the token ends the delay early with TaskCanceledException.
                        // That exception is caught, so neither ShowAdvanced nor StillTrying is set
                        // and the task does not fault.
                        await Task.Delay(WaitBeforeShowAdvancedMilliseconds, cancellationToken);
                        ShowAdvanced = true;
                        Message = ConnectMessageEnum.StillTrying;
                    }
                    catch (TaskCanceledException)
                    {
                        // Task got cancelled so nothing to do here
                    }
                }
            }, cancellationToken)
            .ContinueWith(t => logger.LogException(t.Exception),
            TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread and resets ShowAdvanced, which a finished
        /// delay may have set.
        /// </summary>
        public void StartAuthenticateTest()
        {
            Message = ConnectMessageEnum.TestingAuthorization;
            ShowAdvanced = false;
        }

        protected void OnContinue()
        {
            MessengerInstance.Send(new AccountWizardChangeStepRequest()
            {
                WizardStep = WizardView.FinalSetupView,
                IsNext = true
            });
        }

        public void Back()
        {
           
        }

        public void Continue()
        {
           
        }
    }
}
