/*
 * Drives a partner key-activation dialog. The user types a key, and Activate sends it to the key
 * activator under a timeout. The outcome is either a success dialog, shown only once the app
 * reports premium, or an error message that clears on the next edit of the key. IsBusy brackets
 * each attempt. Closing the dialog shuts down the whole application, and contact support opens the
 * help center while swallowing its errors.
 */
using System;
using System.Threading;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using MiraLor.AppMode;
using MiraLor.ApplicationLifetime;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey;
using MiraLor.Dialogs.ViewModels;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.PubSubEvents;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using Prism.Commands;
using Prism.Events;

namespace MiraLor.Controls.Dialogs.PartnerActivateWithKeyDialog
{
    public class PartnerActivateWithKeyDialogViewModel : AutoCloseOnPremiumViewModel
    {
        private readonly IApplicationLifetime applicationLifetime;
        private readonly IKeyActivator keyActivator;
        private readonly HelpCenter helpCenter;
        private readonly ILogger logger;
        private readonly IApplicationMode applicationMode;
        private readonly IEventAggregator eventAggregator;
        private readonly IDialogsService dialogService;
        
        private bool isBusy;
        private string activationKey;
        private string error;
        
        public PartnerActivateWithKeyDialogViewModel
        (IApplicationLifetime applicationLifetime, 
         IKeyActivator keyActivator, 
         HelpCenter helpCenter, 
         ILogger logger, 
         IApplicationMode applicationMode, 
         IEventAggregator eventAggregator, 
         IDialogsService dialogService) : base(applicationMode)
        {
            this.applicationLifetime = applicationLifetime;
            this.keyActivator = keyActivator;
            this.helpCenter = helpCenter;
            this.logger = logger;
            this.applicationMode = applicationMode;
            this.eventAggregator = eventAggregator;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Expression-bodied, so each read of these command properties builds a new DelegateCommand
        /// instance.
        /// </summary>
        public ICommand ActivateCommand => new DelegateCommand(Activate);

        public ICommand CloseCommand => new DelegateCommand(Close);

        public ICommand ContactUsCommand => new DelegateCommand(ContactUs);

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        public string ActivationKey
        {
            get => activationKey;
            set
            {
                SetProperty(ref activationKey, value);

                // Any edit to the key clears the last error, even when the same value is set
                // again.
                Error = null;
            }
        }

        public string Error
        {
            get => error;
            private set => SetProperty(ref error, value);
        }

        /// <summary>
        /// Runs the base auto-close behaviour first, then publishes ReloadFileMenuOptionsEvent with
        /// no payload.
        /// </summary>
        protected override void AutoClose()
        {
            base.AutoClose();

            eventAggregator.GetEvent<ReloadFileMenuOptionsEvent>().Publish();
        }

        /// <summary>
        /// An async void method cannot pass exceptions back to its caller, so the catch-all below
        /// handles them here. Control returns to the command at the first await.
        /// </summary>
        private async void Activate()
        {
            IsBusy = true;

            try
            {
                // The token source is disposed when the try block exits, after the activation call
                // has finished or thrown.
                using var activationTimeout = new CancellationTokenSource(ActivateWithKeyViewModel.ActivationTimeout);
                
                var result = await keyActivator.ActivateWithKeyAsync(ActivationKey, "Blocking Partner Dialog", activationTimeout.Token);

                switch (result.Type)
                {
                    case ActivationResultType.Success:
                    {
                        // Success alone shows nothing: the success dialog appears only if the
                        // application mode already reports premium.
                        if (applicationMode.IsPremium)
                        {
                            dialogService.ShowPartnerActivateWithKeySuccessDialog();
                        }
                    
                        break;
                    }
                    case ActivationResultType.Error:
                    {
                        // Result types other than Success and Error fall through and leave Error
                        // unchanged.
                        Error = result.ErrorMessage;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any thrown exception is shown to the user as one generic message, and the full
                // detail goes to the static log.
                Error = SharedStrings.SubscriptionWithKeyError;
                Log.WriteError(nameof(PartnerActivateWithKeyDialogViewModel), e.ToString());
            }
            finally
            {
                // Runs on every path, so the busy state cannot stay set after a failure.
                IsBusy = false;
            }
        }

        private void Close()
        {
            // Closing this dialog shuts down the whole application rather than just dismissing the
            // window.
            applicationLifetime.Shutdown();
        }

        private async void ContactUs()
        {
            try
            {
                // An accountNotFound server error is swallowed without logging. Any other
                // exception is logged and then also swallowed.
                await helpCenter.Open();
            }
            catch (ServerCodeErrorException e) when (e.Code == OfficeSuite.BrivoVia.Data.ApiErrorCode.accountNotFound)
            {
            }
            catch (Exception e)
            {
                logger.LogError($"Failed to open Contact Support: {e}");
            }
        }
    }
}
