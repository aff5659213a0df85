/*
 * Holds the credentials the account wizard asks for when the calendar server needs a login
 * separate from the mail account. The page binds Username and Password through change-notifying
 * properties. GetCalendarPersonalData then packs the current values into a CalendarPersonalData
 * for whatever finishes the calendar setup. Validation and step navigation come from the base
 * class, which also receives the validator.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using OfficeSuite.Calendar.Wpf.Models;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    using MiraLor.Localization;

    public class AccountWizardCalendarPasswordViewModel : AccountBaseViewModel<AccountWizardCalendarPasswordViewModel>
    {
        #region Properties

        private string username;
        private string password;
        private string setupAccountForText;
        private bool isSetupManuallySelected;

        public string SetupAccountForText
        {
            get => this.setupAccountForText;
            set
            {
                if (this.setupAccountForText != value)
                {
                    this.setupAccountForText = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string Password
        {
            get => this.password;
            set
            {
                if (value != this.password)
                {
                    this.password = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string Username
        {
            get => this.username;
            set
            {
                if (value != this.username)
                {
                    this.username = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool IsSetupManuallySelected
        {
            get => this.isSetupManuallySelected;
            set
            {
                if (this.isSetupManuallySelected != value)
                {
                    this.isSetupManuallySelected = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        #endregion

        #region Constructor

        public AccountWizardCalendarPasswordViewModel(IMessageBroker messageBroker, IDispatcher dispatcher,
            IAccountHostDataProvider accountHostDataProvider, string email, ILogger logger, ICalendarPasswordValidator validator, ILocalization localization, IAccountService accountService)
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
            // Username starts as the login name of the operating-system account running the app,
            // so the user only has to type a password when the two match. Any value entered later
            // overwrites it.
            this.Username = System.Environment.UserName;
            // The prompt is a fixed sentence that does not include the email address, unlike the
            // standard mail step, which formats the address into its heading.
            this.SetupAccountForText = "It looks like your Calendar server requires different credentials";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tells the base class which wizard page this view model backs.
        /// </summary>
        protected override WizardView GetWizardViewStep() => WizardView.CalendarPassword;

        internal CalendarPersonalData GetCalendarPersonalData()
        {
            // Name and UserName both come from Username, and Password is passed exactly as typed.
            // Nothing is trimmed or checked here, so an empty or null password goes through
            // unchanged.
            return new CalendarPersonalData
            {
                Name = this.Username,
                UserName = this.Username,
                Password = this.Password
            };
        }

        #endregion
    }
}
