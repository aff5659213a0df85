using System;
using System.Threading;
using System.Windows.Input;
using MiraLor.BrivoVia;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using OfficeSuite.BrivoVia.Contracts;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Step shown when the account service refuses a sign-in because the address is not verified
    /// yet: it names the address and sends the verification message again on request.
    /// </summary>
    public class AccountNotVerifiedViewModel : WizardStepViewModel
    {
        private readonly IBrivoVia api;
        private string email;
        private string errorMessage;
        private bool isValidationSent;

        public AccountNotVerifiedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IBrivoVia api)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.api = api;
            ResendValidationCommand = new DelegateCommand(ResendValidation, () => !IsBusy).ObservesProperty(() => IsBusy);
            CloseCommand = new DelegateCommand(() => this.stepTransition.Finish());
        }

        public override string Id => "AccountNotVerified";

        public string Email
        {
            get => email;
            private set => SetProperty(ref email, value);
        }

        public bool IsValidationSent
        {
            get => isValidationSent;
            private set => SetProperty(ref isValidationSent, value);
        }

        public string ErrorMessage
        {
            get => errorMessage;
            private set => SetProperty(ref errorMessage, value);
        }

        public ICommand ResendValidationCommand { get; }

        public ICommand CloseCommand { get; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            if (transitionArguments is EmailContext emailContext)
            {
                Email = emailContext.Email;
            }
        }

        private async void ResendValidation()
        {
            try
            {
                IsBusy = true;
                ErrorMessage = null;
                await api.ResendValidation(Email, CancellationToken.None);
                IsValidationSent = true;
            }
            catch (MiraLor.BrivoVia.Errors.BrivoViaException ex)
            {
                ErrorMessage = ex.GetLocalizedErrorMessage();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
