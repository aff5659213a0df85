/*
 * Presents one mail account as an entry on the file menu info page. The constructor resolves the
 * mail account through the application once and fills the display fields from it: the address, a
 * "name <address>" label, a protocol name chosen by account type and a fixed blue profile brush.
 * When that lookup returns null, it shows the account Guid and an "unable to load" label instead.
 * Selection changes raise notifications. MailAccount looks the account up again on every read,
 * while IsAccountEqual compares against the instance cached at construction.
 */
using System;
using System.Windows.Media;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.GraphMigration;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using GalreRex.Organizer.Wpf.ViewModels.FileMenu;
using Colors = System.Windows.Media.Colors;
using ILogger = OfficeSuite.Framework.ILogger;
using static OfficeSuite.Framework.LoggerExtensions;

namespace OfficeSuite.Mail.Wpf.ViewModels.FileMenu
{
    public class AccountViewModel : InfoPageItemViewModel, ISelectable
    {
        private readonly ILogger logger;
        private readonly IApplicationSettingsService applicationSettingsService;
        private readonly IMailApplication application;
        /// <summary>
        /// Resolved once in the constructor and possibly null; it is the instance IsAccountEqual
        /// compares with, unlike the MailAccount property, which looks it up again.
        /// </summary>
        private IMailAccount mailAccount;
        private bool isSelected;

        public AccountViewModel(
            ILogger logger,
            Account account,
            IMailApplication application,
            IApplicationSettingsService applicationSettingsService,
            IGraphMigrationService graphMigrationService)
        {
            this.logger = logger;
            this.applicationSettingsService = applicationSettingsService;
            Account = account;
            this.application = application;
            Id = account.Id;
            mailAccount = application.GetMailAccount(account);
            // Reconnect is flagged only when a migration service is supplied; with a null service
            // it stays false.
            NeedsReconnect = graphMigrationService != null && graphMigrationService.NeedsReconnect(mailAccount);

            if (mailAccount != null)
            {
                EmailAddress = mailAccount.MailAddress;
                FullAccountName = $"{mailAccount.DisplayName} <{EmailAddress}>";
                // Any account type without a case here leaves AccountType null.
                switch (mailAccount.MailAccountType)
                {
                    case MailAccountType.Imap:
                        AccountType = InternationalStrings.OSM_AccountTypeImap;
                        break;
                    case MailAccountType.Pop3:
                        AccountType = InternationalStrings.OSM_AccountTypePop3;
                        break;
                    case MailAccountType.Exchange:
                        AccountType = InternationalStrings.OSM_MicrosoftExchangeProtocoName;
                        break;
                    case MailAccountType.Graph:
                        AccountType = InternationalStrings.OSM_MicrosoftGraphProtocoName;
                        break;
                }

                ProfileColor = new SolidColorBrush(Colors.Blue);
            }
            else
            {
                // Without a resolved mail account the Guid is shown in the address slot, and
                // FullAccountName and ProfileColor remain null.
                this.EmailAddress = account.Guid;
                this.AccountType = OfficeStrings.OSM_UnableToLoadAccountData;
            }
        }
        
        public Account Account { get; private set; }

        public bool CanRemove { get; set; }

        public int SummaryId { get; private set; }

        public string EmailAddress { get; private set; }

        public string AccountType { get; private set; }

        public string FullAccountName { get; }

        public string Initials { get; private set; }
        
        public SolidColorBrush ProfileColor { get; private set; }
        
        public int Id { get; }

        public bool NeedsReconnect { get; private set; }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                // Only a real change updates the field and raises PropertyChanged, so assigning
                // the same value twice notifies once.
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        public IMailAccount MailAccount
        {
            get
            {
                // Each read asks the application again, so the result can differ from the cached
                // mailAccount; any exception is logged and the getter returns null instead of
                // throwing.
                try
                {
                    return this.application.GetMailAccount(this.Account);
                }
                catch (Exception e)
                {
                    this.logger.LogError(e);
                }

                return null;
            }
        }

        /// <summary>
        /// Evaluated on every read by comparing the application's current default account with this
        /// entry's Account using ==.
        /// </summary>
        public bool IsDefault => application.DefaultAccount == Account;

        public bool IsAccountEqual(IMailAccount mailAccountToCompare)
        {
            // Uses the instance cached at construction rather than a fresh lookup; if that lookup
            // returned null, a null argument compares equal.
            return mailAccountToCompare == this.mailAccount;
        }
    }
}
