/*
 * Backs the wizard's final page, which collects a display name and email address through two
 * change-notifying properties. Validation runs through the validator handed to the base class.
 * ResetValidation lets callers clear the errors that validation has raised.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardOneLastStepViewModel : AccountBaseViewModel<AccountWizardOneLastStepViewModel>
    {
        #region Constructor

        /// <summary>
        /// Only forwards its dependencies to the base class. Both properties start null until the
        /// view or a caller sets them.
        /// </summary>
        public AccountWizardOneLastStepViewModel(IMessageBroker messageBroker, IDispatcher dispatcher, IAccountHostDataProvider accountHostDataProvider,
            ILogger logger, IOneLastStepValidator validator, IAccountService accountService)
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
        }

        #endregion

        #region Properties

        private string displayName;
        private string emailAddress;

        public string DisplayName
        {
            get => this.displayName;
            set
            {
                if (value != this.displayName)
                {
                    this.displayName = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string EmailAddress
        {
            get => this.emailAddress;
            set
            {
                if (value != this.emailAddress)
                {
                    this.emailAddress = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Identifies this page to the base class as the OneLastStep wizard view.
        /// </summary>
        protected override WizardView GetWizardViewStep() => WizardView.OneLastStep;

        private void ResetViewModel()
        {
            this.DisplayName = string.Empty;
            this.EmailAddress = string.Empty;
        }

        /// <summary>
        /// Clears errors through the base class's ClearErrors and leaves DisplayName and
        /// EmailAddress as they are, so entered values survive a validation reset.
        /// </summary>
        public void ResetValidation()
        {
            this.ClearErrors();
        }
    }
}
