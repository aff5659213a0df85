/*
 * Lets the user replace the username and password of a mail, calendar or contacts account.
 * Assigning Account fills Username and AccountName from that account and, for mail accounts, the
 * protocol label. ConnectionType picks whether the inbound or outbound credentials are shown and
 * changed, and because the Account setter reads it, ConnectionType has to be set before Account
 * for a mail account to show the right username. ChangeLoginCommand checks validation, looks up
 * calendar host data by the address's domain and writes the new credentials to the account and any
 * linked calendar or contacts account, then closes with DialogResult true; CloseCommand closes
 * with false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Wpf;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Validation;
using Prism.Commands;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.App.ViewModels
{
    /// <summary>
    /// View model for changing login credentials of a mail account.
    /// </summary>
    public class ChangeLoginViewModel : ValidatableBase
    {
        private string accountName;
        private bool? dialogResult;
        private IAccount account;
        private string password;
        private string username;

        /// <summary>
        /// Queried by domain in GetCalendarHostData to decide whether mail and calendar share
        /// credentials and whether the calendar login needs the full address.
        /// </summary>
        private readonly ICalendarHostDataService calendarHostDataService;
        private readonly IMailHostDataService mailHostDataService;
        private readonly ILogger logger;
        private readonly IApplication application;

        private ConnectionType connectionType;
        public string connectionTypeText;
        private readonly ILocalizationService localizationService;
        private bool isCalendarOnlyCredentials;
        private bool isContactsOnlyCredentials;

        /// <summary>
        /// Gets the close interaction.
        /// </summary>
        /// <value>The close interaction.</value>
        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeLoginViewModel"/> class.
        /// </summary>
        /// <param name="calendarHostDataService">The calendar host data service.</param>
        /// <param name="mailHostDataService">The mail host data service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="application">The application.</param>
        /// <param name="localizationService">The localization service.</param>
        public ChangeLoginViewModel(ICalendarHostDataService calendarHostDataService, IMailHostDataService mailHostDataService, ILogger logger, IApplication application, ILocalizationService localizationService)
        {
            // Both commands start an async handler without awaiting it and pass the returned task
            // to Forget along with the logger; neither has a can-execute condition, so both stay
            // enabled while a change is running.
            ChangeLoginCommand = new DelegateCommand(() => OnChangeLogin().Forget(logger));
            CloseCommand = new DelegateCommand(() => OnClose().Forget(logger));
            this.calendarHostDataService = calendarHostDataService;
            this.mailHostDataService = mailHostDataService;
            this.logger = logger;
            this.application = application;

            // Registers the required-field rule under the property name "Username"; Username is
            // set through ValidateAndSet while Password uses plain SetProperty and has no rule
            // here.
            ValidationRules["Username"] = ValidateNonEmptyString;
            this.localizationService = localizationService;
        }

        /// <summary>
        /// Gets or sets the proceed action.
        /// </summary>
        /// <value>The proceed action.</value>
        public DelegateCommand ChangeLoginCommand { get; set; }

        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public DelegateCommand CloseCommand { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username
        {
            get { return username; }
            set
            {
                ValidateAndSet(ref username, value);
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return password; }
            set
            {
                SetProperty(ref password, value);
            }
        }

        /// <summary>
        /// Gets or sets the account.
        /// </summary>
        /// <value>The account.</value>
        public IAccount Account
        {
            get { return account; }
            set
            {
                // Assigning the same instance again is ignored, so none of the derived values are
                // refreshed.
                if (account != value)
                {
                    account = value;

                    // The calendar check comes first, so an object that also implements
                    // IMailAccount is treated as a calendar account here, whereas OnChangeLogin
                    // tests IMailAccount first.
                    var calendarAccount = account as ICalendarAccount;
                    if (calendarAccount != null) 
                    { 
                        Username = calendarAccount.CalendarName; 
                        AccountName = application.GetMailAddress(account.Account);
                        // True only when a host entry for the address's domain is found and
                        // requires credentials; a missing entry or a failed lookup gives false.
                        IsCalendarOnlyCredentials = GetCalendarHostData(out _)?.RequiresCredentials ?? false;
                    }
                    else if (account is IMailAccount mailAccount)
                    {
                        // Reads ConnectionType at assignment time; a later change of
                        // ConnectionType updates only ConnectionTypeText, not Username.
                        Username = ConnectionType == ConnectionType.Inbound ? mailAccount.IncomingUsername : mailAccount.OutgoingUsername;
                        AccountName = mailAccount.MailAddress;
                    }
                    else if (account is IContactsAccount contactsAccount) 
                    { 
                        Username = contactsAccount.DisplayName; 
                        AccountName = application.GetMailAddress(account.Account);
                        IsContactsOnlyCredentials = true;
                    }

                    RaisePropertyChanged("Account");

                    // Runs after the branches so the protocol label matches the new account.
                    FillConnectionTypeText();
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        /// <value>The name of the account.</value>
        public string AccountName 
        {
            get { return accountName; }
            set 
            { 
                // The change notification is raised even when the value is unchanged.
                accountName = value;
                // The raised name is the property name "AccountName", so bindings to AccountName
                // are notified.
                RaisePropertyChanged(nameof(AccountName));
            }
        }

        /// <summary>
        /// Gets or sets the dialog result.
        /// </summary>
        public bool? DialogResult {
            get => dialogResult;
            set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    RaisePropertyChanged(nameof(DialogResult));
                }
            }
        }

        /// <summary>
        /// Validation rule to check whether the value is not an empty string.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>Validation errors.</returns>
        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            var stringValue = value as string;

            // A non-string value fails too, since the as-cast yields null; a whitespace-only
            // string such as " " passes.
            if (stringValue == null || string.IsNullOrEmpty(stringValue))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        private Task OnClose()
        {
            DialogResult = false;
            return CloseInteraction.RaiseAsync();
        }

        private CalendarHostData GetCalendarHostData(out MailAddress mailAddress)
        {
            CalendarHostData hostData = null;
            mailAddress = null;

            try
            {
                var accountAddress = application.GetMailAddress(account.Account);
                mailAddress = new MailAddress(accountAddress);
                hostData = calendarHostDataService.GetHostDataMatches(mailAddress.Host).FirstOrDefault();
            }
            catch (Exception e)
            {
                logger.LogError("ChangeLoginViewModel.CalendarRequiresSameCredentials(): Failed", e);
            }
            return hostData;
        }

        private async Task OnChangeLogin()
        {
            // Invalid input leaves the dialog open, changes nothing and does not touch
            // DialogResult.
            if (HasErrors) { return; }

            // Resolved once up front; both the shared-credential decision and the calendar
            // username below depend on it.
            var hostData = GetCalendarHostData(out var mailAddress);

            logger.LogInfo($"ChangeLoginViewModel: Attempting to change credentials of account {mailAddress?.Address}");
            if (account is IMailAccount mailAccount)
            {
                logger.LogInfo("ChangeLoginViewModel: Account is IMailAccount");

                // Only an explicit false counts as shared credentials; a null hostData from no
                // match or a failed lookup falls to the else branch, which changes just one
                // direction.
                if (hostData?.RequiresCredentials == false)
                {
                    logger.LogInfo("ChangeLoginViewModel: Account shares the same mail & calendar credentials");

                    // Shared credentials: the same username and password go to inbound, outbound
                    // and the linked calendar account.
                    mailAccount.IncomingUsername = Username;
                    mailAccount.IncomingPassword = Password;
                    logger.LogInfo("ChangeLoginViewModel: Changed Incoming credentials");
                    mailAccount.OutgoingUsername = Username;
                    mailAccount.OutgoingPassword = Password;
                    logger.LogInfo("ChangeLoginViewModel: Changed Outgoing credentials");

                    // Looks up the calendar account tied to the same underlying account; null
                    // means there is none to update.
                    var calendarAccount = application.GetAccount<ICalendarAccount>(Account.Account);

                    if (calendarAccount != null)
                    {
                        var username = hostData?.RequiresDomain == true ? mailAddress.Address : Username;

                        logger.LogInfo($"ChangeLoginViewModel: Changing Calendar credentials with new username {username}");
                        calendarAccount.UpdateCredentials(username, Password);
                    }
                }
                else
                {
                    logger.LogInfo("ChangeLoginViewModel: Account does not share mail & calendar credentials");
                    // Only the direction chosen by ConnectionType is written; a value other than
                    // these two writes neither.
                    if (ConnectionType == ConnectionType.Inbound)
                    {
                        logger.LogInfo("ChangeLoginViewModel: Changed Incoming credentials");
                        mailAccount.IncomingUsername = Username;
                        mailAccount.IncomingPassword = Password;
                    }
                    else if (ConnectionType == ConnectionType.Outbound)
                    {
                        logger.LogInfo("ChangeLoginViewModel: Changed Outgoing credentials");
                        mailAccount.OutgoingUsername = Username;
                        mailAccount.OutgoingPassword = Password;
                    }
                }

                // The linked contacts account gets the typed Username in both branches, with no
                // domain rule applied.
                var contactsAccount = application.GetAccount<IContactsAccount>(mailAccount.Account);
                if (contactsAccount != null)
                {
                    logger.LogInfo("ChangeLoginViewModel: Changing Contacts credentials...");
                    contactsAccount.UpdateCredentials(Username, Password);
                }
            }
            else if (account is ICalendarAccount calendarAccount)
            {
                logger.LogInfo("ChangeLoginViewModel: Account is ICalendarAccount");

                // Same username rule as for the linked calendar account; with a null hostData the
                // typed Username is used.
                var username = hostData?.RequiresDomain == true ? mailAddress.Address : Username;

                logger.LogInfo($"ChangeLoginViewModel: Changing Calendar credentials with new username {username}");
                calendarAccount.UpdateCredentials(username, Password);
            }
            else if (account is IContactsAccount contactsAccount)
            {
                logger.LogInfo("ChangeLoginViewModel: Account is IContactsAccount");
                logger.LogInfo($"ChangeLoginViewModel: Changing Contacts credentials with new username {Username}");
                contactsAccount.UpdateCredentials(Username, Password);
            }

            // Reached for every account kind, including one matching none of the three interfaces,
            // so the dialog then closes with DialogResult true.
            logger.LogInfo("ChangeLoginViewModel: Account credentials successfully updated.");

            DialogResult = true;
            await CloseInteraction.RaiseAsync();
        }

        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        /// <value>The type of the connection.</value>
        public ConnectionType ConnectionType
        {
            get => connectionType;
            set
            {
                connectionType = value;
                RaisePropertyChanged();
                // Refreshes the protocol label after raising the ConnectionType change.
                FillConnectionTypeText();
            }
        }

        /// <summary>
        /// Inbound shows the account's MailAccountType enum name upper-cased; any other direction
        /// shows "SMTP". When Account is not a mail account the text keeps its previous value.
        /// </summary>
        private void FillConnectionTypeText()
        {
            if (Account is IMailAccount mailAccount)
            {
                ConnectionTypeText = ConnectionType == ConnectionType.Inbound ? mailAccount.MailAccountType.ToString().ToUpper() : "SMTP";
            }
        }

        /// <summary>
        /// Gets or sets the connection type text.
        /// </summary>
        /// <value>The connection type text.</value>
        public string ConnectionTypeText 
        {
            get => connectionTypeText; 
            set 
            { 
                connectionTypeText = value; 
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set only by the Account setter for calendar accounts; assigning a non-calendar account
        /// leaves it as it was.
        /// </summary>
        public bool IsCalendarOnlyCredentials
        {
            get => isCalendarOnlyCredentials;
            set
            {
                SetProperty(ref isCalendarOnlyCredentials, value);
            }
        }

        /// <summary>
        /// Set to true when a contacts account is assigned; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool IsContactsOnlyCredentials
        {
            get => isContactsOnlyCredentials;
            set
            {
                SetProperty(ref isContactsOnlyCredentials, value);
            }
        }
    }
}
