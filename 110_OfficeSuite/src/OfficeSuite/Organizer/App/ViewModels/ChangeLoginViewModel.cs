/*
 * Dialog for re-entering the login of a mail or calendar account. Assigning `Account` pre-fills
 * the username and account name, and for calendar accounts it records whether the calendar host
 * needs its own credentials. `ConnectionType` selects incoming or outgoing mail credentials and
 * the protocol label. For mail accounts, `ConnectionType` must be set before `Account`, because
 * the username is copied only when `Account` changes. On confirm, credentials are pushed to the
 * mail, calendar and contacts accounts according to the calendar host data. Then `DialogResult` is
 * set and `CloseInteraction` is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using QuareFen;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Validation;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.ViewModels
{
    public class ChangeLoginViewModel : ValidatableBase
    {
        private string accountName;
        private bool? dialogResult;
        private IAccount account;
        private string password;
        private string username;

        private readonly ICalendarHostDataService calendarHostDataService;
        private readonly IMailHostDataService mailHostDataService;
        private readonly ILogger logger;
        private readonly IApplication application;
        private ConnectionType connectionType;
        public string connectionTypeText;
        private bool isCalendarOnlyCredentials;
        private readonly ILocalizationService localizationService;

        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public ChangeLoginViewModel(
            ICalendarHostDataService calendarHostDataService,
            IMailHostDataService mailHostDataService,
            ILogger logger,
            IApplication application,
            ILocalizationService localizationService)
        {
            // Both commands start their tasks without awaiting them and give `Forget` the logger.
            ChangeLoginCommand = new DelegateCommand(() => OnChangeLogin().Forget(logger));
            CloseCommand = new DelegateCommand(() => OnClose().Forget(logger));
            this.calendarHostDataService = calendarHostDataService;
            this.mailHostDataService = mailHostDataService;
            this.logger = logger;
            this.application = application;

            // Only `Username` is validated; `Password` goes through plain `SetProperty` and may be
            // empty.
            ValidationRules["Username"] = ValidateNonEmptyString;
            
            this.localizationService = localizationService;
        }

        public DelegateCommand ChangeLoginCommand { get; set; }
        public DelegateCommand CloseCommand { get; set; }

        public string Username
        {
            get => username;
            set => ValidateAndSet(ref username, value);
        }

        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public IAccount Account
        {
            get => account;
            set
            {
                // A reference comparison, so assigning the same account again does not overwrite a
                // username the user has already edited.
                if (account != value)
                {
                    account = value;

                    if (account is ICalendarAccount calendarAccount)
                    {
                        Username = calendarAccount.CalendarName;
                        AccountName = application.GetMailAddress(account.Account);
                        // `GetCalendarHostData` reads the `account` field, which already holds the
                        // new value at this point. If no host matches or the lookup fails, the
                        // result is null and the flag becomes false.
                        IsCalendarOnlyCredentials = GetCalendarHostData(out _)?.RequiresCredentials ?? false;
                    }
                    else if (account is IMailAccount mailAccount)
                    {
                        // With `ConnectionType` set to Outgoing, the outgoing username is shown. A
                        // later change of `ConnectionType` updates only the label, not this value.
                        Username = ConnectionType == ConnectionType.Incoming ? mailAccount.IncomingUsername : mailAccount.OutgoingUsername;
                        AccountName = mailAccount.MailAddress;
                    }
                    RaisePropertyChanged();
                    
                    FillConnectionTypeText();
                }
            }
        }

        public string AccountName
        {
            get => accountName;
            set
            {
                accountName = value;
                RaisePropertyChanged(nameof(AccountName));
            }
        }

        public bool? DialogResult
        {
            get => dialogResult;
            set
            {
                if (value != dialogResult)
                {
                    dialogResult = value;
                    RaisePropertyChanged(nameof(DialogResult));
                }
            }
        }
        
        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            // Null, a non-string value and "" each yield one "FieldRequired" error. A
            // whitespace-only string such as "  " passes.
            if (!(value is string str) || string.IsNullOrEmpty(str))
            {
                yield return localizationService.CreateValidationError("FieldRequired");
            }
        }

        private Task OnClose()
        {
            DialogResult = false;
            return CloseInteraction.RaiseAsync();
        }

        private CalendarHostData GetCalendarHostData(out MailAddress mailAddress)
        {
            CalendarHostData calendarHostData = null;
            mailAddress = null;
            try
            {
                var account = this.account.Account;
                var mailAccount = application.GetMailAddress(account);
                mailAddress = new MailAddress(mailAccount);
                calendarHostData = calendarHostDataService.GetHostDataMatches(mailAddress.Host).FirstOrDefault();
            }
            catch (Exception ex)
            {
                logger.Log(LogType.Error, "ChangeLoginViewModel.CalendarRequiresSameCredentials(): Failed");
                logger.LogException(ex);
            }

            return calendarHostData;
        }
        private async Task OnChangeLogin()
        {
            // While `Username` has a validation error, nothing is saved and the dialog stays open.
            if (!HasErrors)
            {
                var calendarHostData = GetCalendarHostData(out var mailAddress);
                logger.Log(LogType.Info, $"ChangeLoginViewModel: Attempting to change credentials of account {mailAddress?.Address}");

                if (account is IMailAccount mailAccount)
                {
                    logger.Log(LogType.Info, "ChangeLoginViewModel: Account is IMailAccount");
                    // Holds only when host data was found and it says the calendar needs no
                    // separate credentials. A missing match (null) takes the else branch.
                    if (calendarHostData?.RequiresCredentials == false)
                    {
                        logger.Log(LogType.Info, "ChangeLoginViewModel: Account shares the same mail & calendar credentials");
                        mailAccount.UpdateIncomingCredentials(Username, Password);
                        logger.Log(LogType.Info, "ChangeLoginViewModel: Changed Incoming credentials");
                        mailAccount.UpdateOutgoingCredentials(Username, Password);
                        logger.Log(LogType.Info, "ChangeLoginViewModel: Changed Outgoing credentials");

                        var calendarAccount = application.GetAccount<ICalendarAccount>(Account.Account);
                        if (calendarAccount != null)
                        {
                            var calendarUsername = calendarHostData?.RequiresDomain == true ? mailAddress.Address : Username;
                            logger.Log(LogType.Info, $"ChangeLoginViewModel: Changing Calendar credentials with new username {calendarUsername}");
                            calendarAccount.UpdateCredentials(calendarUsername, Password);
                        }
                    }
                    else
                    {
                        logger.Log(LogType.Info, "ChangeLoginViewModel: Account does not share mail & calendar credentials");
                        // In the separate-credentials case only the connection currently shown is
                        // updated, and the calendar account is left unchanged.
                        if (ConnectionType == ConnectionType.Incoming)
                        {
                            logger.Log(LogType.Info, "ChangeLoginViewModel: Changed Incoming credentials");
                            mailAccount.UpdateIncomingCredentials(Username, Password);
                        }
                        else if (ConnectionType == ConnectionType.Outgoing)
                        {
                            logger.Log(LogType.Info, "ChangeLoginViewModel: Changed Outgoing credentials");
                            mailAccount.UpdateOutgoingCredentials(Username, Password);
                        }
                    }

                    // Runs after either branch, so a contacts account linked to the same account
                    // always receives the typed username and password.
                    var contactsAccount = application.GetAccount<IContactsAccount>(mailAccount.Account);
                    if (contactsAccount != null)
                    {
                        logger.Log(LogType.Info, "ChangeLoginViewModel: Changing Contacts credentials...");
                        contactsAccount.UpdateCredentials(Username, Password);
                    }
                }
                else if (account is ICalendarAccount calendarAccount)
                {
                    logger.Log(LogType.Info, "ChangeLoginViewModel: Account is ICalendarAccount");
                    // Same domain rule as in the shared-credentials branch: the full address
                    // replaces the typed username when the host requires the domain.
                    var calendarUsername = calendarHostData?.RequiresDomain == true ? mailAddress.Address : Username;
                    logger.Log(LogType.Info, $"ChangeLoginViewModel: Changing Calendar credentials with new username {calendarUsername}");
                    calendarAccount.UpdateCredentials(calendarUsername, Password);
                }

                logger.Log(LogType.Info, "ChangeLoginViewModel: Account credentials successfully updated.");
                // Set before closing, so the view can read a true result when the close
                // interaction is handled.
                DialogResult = true;
                await CloseInteraction.RaiseAsync();
            }
        }

        private void FillConnectionTypeText()
        {
            if (Account is IMailAccount mailAccount)
            {
                // For incoming connections the label is the upper-cased enum name, so
                // `MailAccountType.IMAP` gives "IMAP". Outgoing connections always show "SMTP".
                // Calendar accounts leave the label unchanged.
                ConnectionTypeText = ConnectionType == ConnectionType.Incoming ? mailAccount.MailAccountType.ToString().ToUpper() : "SMTP";
            }
        }

        public ConnectionType ConnectionType
        {
            get => connectionType;
            set
            {
                // There is no equality check, so every assignment notifies and rebuilds the label,
                // even for the same value.
                connectionType = value;
                RaisePropertyChanged();
                FillConnectionTypeText();
            }
        }

        public string ConnectionTypeText
        {
            get => connectionTypeText;
            set
            {
                connectionTypeText = value;
                RaisePropertyChanged();
            }
        }
        public bool IsCalendarOnlyCredentials
        {
            get => isCalendarOnlyCredentials;
            set => SetProperty(ref isCalendarOnlyCredentials, value);
        }
    }
}
