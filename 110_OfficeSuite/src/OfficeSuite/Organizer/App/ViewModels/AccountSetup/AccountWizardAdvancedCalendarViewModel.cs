/*
 * Wizard step for calendar server settings. It keeps server address, username, password and email
 * as bindable properties, fills the server address from host data, and packs the credentials into
 * a CalendarPersonalData for the caller. It reuses the base Continue and Skip flow. However, its
 * CheckForErrors override reads HasErrors without applying validation rules, so Continue stops
 * only on errors that are already recorded. The string setters raise change notifications only
 * when the value actually differs.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using GalaSoft.MvvmLight.CommandWpf;
    using OfficeSuite.Calendar.Common.DataTransfer;
    using OfficeSuite.Calendar.Wpf.Models;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardAdvancedCalendarViewModel : AccountBaseViewModel<AccountWizardAdvancedViewModel>
    {
        public AccountWizardAdvancedCalendarViewModel(
            IMessageBroker messageBroker, 
            IDispatcher dispatcher,
            IAccountHostDataProvider accountHostDataProvider, string email,
            ILogger logger,
            IValidator validator,
            IAccountService accountService)
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
            // Assigned through the property so that the change check and notification apply. A
            // null email matches the null field, so no notification is raised.
            this.EmailAddress = email;
        }

        public RelayCommand OnAccountAddCommand { get; set; }

        string password;
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Ordinal string comparison: assigning identical text again raises no
                // notification.
                if (value != password)
                {
                    password = value;
                    this.RaisePropertyChanged("Password");
                }
            }
        }

        string username;
        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                if (value != username)
                {
                    username = value;
                    this.RaisePropertyChanged("Username");
                }
            }
        }

        string emailAddress;
        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                if (value != emailAddress)
                {
                    emailAddress = value;
                    this.RaisePropertyChanged("EmailAddress");
                }
            }
        }

        string serverAddress;
        public string ServerAddress
        {
            get
            {
                return serverAddress;
            }
            set
            {
                if (value != serverAddress)
                {
                    serverAddress = value;
                    this.RaisePropertyChanged("ServerAddress");
                }
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notification. It is filled by
        /// SetDefaultUsernameAndPassword and is not part of GetCalendarPersonalData.
        /// </summary>
        public string DisplayName { get; set; }

        bool isUserNameAndPasswordEnabled = true;
        public bool IsUserNameAndPasswordEnabled
        {
            get
            {
                return isUserNameAndPasswordEnabled;
            }
            // Unlike the string properties, this setter notifies even when the value is unchanged.
            set
            {
                isUserNameAndPasswordEnabled = value;
                this.RaisePropertyChanged("IsUserNameAndPasswordEnabled");
            }
        }

        /// <summary>
        /// Goes through the properties, so Username and Password notify the view, while DisplayName
        /// is stored silently.
        /// </summary>
        public void SetDefaultUsernameAndPassword(string username, string password, string displayName)
        {
            this.Username = username;
            this.Password = password;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// Reads the backing fields directly, and the username fills both Name and UserName. For
        /// example, username "calendar-user" yields Name "calendar-user" and UserName
        /// "calendar-user".
        /// </summary>
        public CalendarPersonalData GetCalendarPersonalData()
        {
            return new CalendarPersonalData
            {
                Name = this.username,
                UserName = this.username,
                Password = this.password,
            };
        }

        /// <summary>
        /// Only the calendar host is copied. A null hostData throws when CalendarHost is read.
        /// </summary>
        public void InitializeFromHostData(CalendarHostData hostData)
        {
            this.ServerAddress = hostData.CalendarHost;
        }

        /// <summary>
        /// Overrides the base so that ApplyValidationRules is not called. Continue therefore
        /// proceeds unless an earlier validation left errors recorded.
        /// </summary>
        internal override bool CheckForErrors()
        {
            return this.HasErrors;
        }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.AccountWizardAdvancedCalendarView;
        }
    }
}
