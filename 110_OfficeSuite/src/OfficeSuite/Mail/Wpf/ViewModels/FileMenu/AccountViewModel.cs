/*
 * View model for a file-menu row representing one stored account. The constructor looks up the
 * mail account through IApplication once to fill the address and a localized type label. If the
 * lookup returns null, it falls back to the account's Guid and a localized error label. The
 * MailAccount property repeats the lookup on every read, logging any exception and returning null.
 * IsAccountEqual compares against the instance cached at construction, not a fresh lookup.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels.FileMenu
{
    #region Using Directives

    using System;
    using System.Windows.Media;

    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common.Interfaces;
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Storage.Entities;

    #endregion

    public class AccountViewModel : InfoPageItemViewModel, ISelectable
    {
        private readonly ILogger logger;
        private readonly IApplicationSettingsService applicationSettingsService;

        private readonly IApplication application;
        private IMailAccount mailAccount;

        private bool isSelected;

        private MiraLor.Localization.ILocalization localization;

        public AccountViewModel(
            ILogger logger,
            MiraLor.Localization.ILocalization localization,
            Account account,
            IApplication application,
            IApplicationSettingsService applicationSettingsService)
        {
            this.logger = logger;
            this.applicationSettingsService = applicationSettingsService;

            this.Account = account;
            this.localization = localization;
            this.application = application;

            this.Id = account.Id;

            // Not wrapped in try/catch, unlike the MailAccount getter. An exception thrown here
            // propagates out of the constructor.
            this.mailAccount = application.GetMailAccount(account);

            if (this.mailAccount != null)
            {
                this.EmailAddress = this.mailAccount.MailAddress;
                // Imap4 gets the IMAP label. Every other account type gets the POP3 label.
                this.AccountType = this.mailAccount.MailAccountType == OfficeSuite.Mail.Common.Enums.MailAccountType.Imap4  ? localization.Localize("OSM_AccountTypeImap") : localization.Localize("OSM_AccountTypePop3");
                // Every loaded account gets the same blue brush. In the fallback branch
                // ProfileColor stays null.
                this.ProfileColor = new SolidColorBrush(Colors.Blue);
            }
            else
            {
                // The Guid stands in for the address so the row still shows something
                // identifiable.
                this.EmailAddress = account.Guid;
                this.AccountType = localization.Localize("OSM_UnableToLoadAccountData");
            }
        }

        public Account Account { get; }

        /// <summary>
        /// Plain auto-property. Changing it raises no PropertyChanged.
        /// </summary>
        public bool CanRemove { get; set; }

        public int SummaryId { get; }

        public string EmailAddress { get; }

        public string AccountType { get; }

        /// <summary>
        /// Reads MailAccount, which returns null after a failed lookup, so the display name is
        /// left empty when the account cannot be loaded.
        /// </summary>
        public string FullAccountName => MailAccount?.DisplayName + " <" + EmailAddress + ">";

        public string Initials { get; }

        public SolidColorBrush ProfileColor { get; }

        public int Id { get; }

        public bool IsSelected
        {
            get => isSelected;

            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Each read calls GetMailAccount again, so the result can differ from the instance cached
        /// in the constructor. Any exception is logged and turned into null.
        /// </summary>
        public IMailAccount MailAccount
        {
            get
            {
                try
                {
                    return application.GetMailAccount(Account);
                }
                catch (Exception exception)
                {
                    logger.LogException(exception);
                }

                return null;
            }
        }

        /// <summary>
        /// Compares the application's default account with the Account given at construction, using
        /// the == defined for Account.
        /// </summary>
        public bool IsDefault => application.DefaultAccount == Account;

        /// <summary>
        /// Uses the instance cached at construction. If that lookup returned null, passing null
        /// also returns true.
        /// </summary>
        public bool IsAccountEqual(IMailAccount mailAccountToCompare)
        {
            return mailAccountToCompare == mailAccount;
        }
    }
}
