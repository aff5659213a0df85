/*
 * Drives the key-entry wizard step. The activate command sends the key to the key activator with a
 * token that is cancelled after 60 seconds. Depending on the result, it moves the wizard to the
 * finish step or the invalid one-off step, or shows the error on this step. A key handed to the
 * constructor is activated as soon as the wizard arrives at the step. Sign-in and contact-us both
 * close the wizard. Error is cleared whenever the key changes or an attempt starts, and IsBusy
 * spans each attempt.
 */
using System;
using System.Threading;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Localization.Resources;

using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Help;
using MiraLor.Utils.Analytics;

using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;

using Prism.Commands;

namespace MiraLor.Controls.Dialogs
{
    public class ActivateWithKeyViewModel : WizardStepViewModel
    {
        /// <summary>
        /// Passed both to the activator and to the login dialog, so each reports what opened this
        /// flow.
        /// </summary>
        private readonly string _triggeredBy;

        /// <summary>
        /// Lifetime of the cancellation token given to each activation call, counted from the start
        /// of the attempt.
        /// </summary>
        public static readonly TimeSpan ActivationTimeout = TimeSpan.FromSeconds(60);

        private readonly IDialogsService dialogsService;

        private readonly HelpCenter helpCenter;

        private readonly IKeyActivator keyActivator;

        private DelegateCommand _activateCommand;

        private DelegateCommand _signInCommand;

        private DelegateCommand _contactUsCommand;

        private string _error;

        private string _activationKey;

        private readonly ILogger logger;

        /// <summary>
        /// Setting ActivationKey here also clears Error through its setter. The commands are
        /// created first, but they only bind methods, which read the fields when executed.
        /// </summary>
        public ActivateWithKeyViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string triggeredBy, ILogger logger, IGA4Analytics ga4Analytics, string pendingActivationKey, IDialogsService dialogsService, HelpCenter helpCenter, IKeyActivator keyActivator) : base(stepTransition, defaultNavigateBackStep)
        {
            InitCommands();
            _triggeredBy = triggeredBy;
            this.logger = logger;
            this.dialogsService = dialogsService;
            this.helpCenter = helpCenter;
            this.keyActivator = keyActivator;
            ActivationKey = pendingActivationKey;
            ga4Analytics.TrackActivateWithKeyShown(triggeredBy);
        }

        public ActivateWithKeyViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string triggeredBy, ILogger logger, IGA4Analytics ga4Analytics, IDialogsService dialogsService, HelpCenter helpCenter, IKeyActivator keyActivator) : this(stepTransition, defaultNavigateBackStep, triggeredBy, logger, ga4Analytics, null, dialogsService, helpCenter, keyActivator)
        {
        }

        public override string Id => GoPremiumWizardViewModel.Steps.ActivateWithKey.ToString();

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        /// <summary>
        /// Every assignment clears Error, even one that leaves the key unchanged, because SetError
        /// runs whatever SetProperty returns.
        /// </summary>
        public string ActivationKey
        {
            get => _activationKey;
            set
            {
                SetProperty(ref _activationKey, value);

                //reset the error when the user modifies the key
                SetError(null);
            }
        }

        public ICommand ActivateCommand => _activateCommand;

        public ICommand SignInCommand => _signInCommand;

        public ICommand ContactUsCommand => _contactUsCommand;

        /// <summary>
        /// The wizard's GoToState and the argument-less InitializeFirstStep call this overload; a
        /// null or whitespace key waits for the user to press Activate.
        /// </summary>
        public override void OnNavigatedTo(string navigateFrom)
        {
            //Trigger activate command when key is passed in dialog request
            if (!string.IsNullOrWhiteSpace(ActivationKey))
            {
                ActivateCommand.Execute(null);
            }
        }

        /// <summary>
        /// async void because a DelegateCommand runs it; all exceptions are caught here, since one
        /// leaving an async void method would not reach any caller.
        /// </summary>
        private async void ActivateWithKey()
        {
            try
            {
                IsBusy = true;
                SetError(null);

                using (var activationTimeout = new CancellationTokenSource(ActivationTimeout))
                {
                    var result = await keyActivator.ActivateWithKeyAsync(ActivationKey, _triggeredBy, activationTimeout.Token);

                    // Result types not listed here leave the step unchanged, apart from IsBusy
                    // being reset in finally.
                    switch (result.Type)
                    {
                        case ActivationResultType.Success:
                            stepTransition.GoToState(GoPremiumWizardViewModel.Steps.GoPremiumFinish.ToString(), ToFinishArguments(result.SuccessData));
                            break;
                        case ActivationResultType.InvalidOneOff:
                            stepTransition.GoToState(GoPremiumWizardViewModel.Steps.InvalidOneOff.ToString(), new TransitionArguments.InvalidOneOffArguments(result.PreviousOneOffEdition));
                            break;
                        case ActivationResultType.Error:
                            SetError(result.ErrorMessage);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any thrown failure, including a cancellation if the activator throws on the
                // expired token, shows the generic key error; the exception text goes only to the
                // log.
                SetError(SharedStrings.SubscriptionWithKeyError);
                Log.WriteError(nameof(ActivateWithKeyViewModel), ex.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        private static TransitionArguments.AssociationWithKeyArguments ToFinishArguments(TransitionArguments.AssociationWithKeyArguments success)
        {
            // Copies Features into a new dictionary so the finish step does not share the
            // activator's instance. A null Features makes the Dictionary constructor throw, and
            // ActivateWithKey's catch then shows the generic error.
            return new TransitionArguments.AssociationWithKeyArguments(success.PricingPlanName, success.StorageSize, new System.Collections.Generic.Dictionary<string, string>(success.Features));
        }

        private void SetError(string error)
        {
            Error = error;
        }

        private void SignIn()
        {
            stepTransition.Finish();
            var parameters = new LoginDialogParameters(_triggeredBy);
            dialogsService.ShowLoginDialog(parameters);
        }

        private void InitCommands()
        {
            _activateCommand = new DelegateCommand(ActivateWithKey);
            _signInCommand = new DelegateCommand(SignIn);
            _contactUsCommand = new DelegateCommand(ContactUs);
        }

        private async void ContactUs()
        {
            try
            {
                await helpCenter.Open();
            }
            catch (ServerUnavailableException)
            {
                // no connectivity
                return;
            }
            catch (Exception ex)
            {
                // Lost connectivity is dropped silently, and other failures are only logged; no
                // message is shown in either case.
                logger.LogError($"Failed to open Contact Support: {ex}");
                return;
            }
            finally
            {
                // Runs after success and after both catch blocks, even though they return, so the
                // wizard closes whether or not the help center opened.
                stepTransition.Finish();
            }
        }
    }
}
