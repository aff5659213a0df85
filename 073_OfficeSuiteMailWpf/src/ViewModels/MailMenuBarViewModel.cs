/*
 * Mail menu bar model built on the shared base, adding a command that opens the
 * send-diagnostic-logs dialog, plus sort type, filter columns and the current folder.
 * IsSendDiagnosticLogsEnabled is read from the config provider at construction and read again each
 * time the provider raises Changed. The dialog opens with the OfficeMenu entry point.
 * CurrentFolder can be changed only inside this class, and sort type and filter columns notify
 * only when their value differs.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMenuBarViewModel : MenuBarViewModelBase
    {
        private OfficeSuite.Mail.Storage.Entities.Folder currentFolder;
        private bool isSendDiagnosticLogsEnabled;

        public MailMenuBarViewModel(ILogger logger,
            IMailApplication application,
            IAccountMigrationWindowService migrationWindowService,
            IContactsAccountMigrationWindowService contactsAccountMigrationWindowService,
            MiraLor.DialogServices.IIssueReportDialogService issueReportDialogService,
            MiraLor.TagManager.Providers.HelpCenter.ISendDiagnosticLogsConfigProvider sendDiagnosticLogsConfigProvider) : base(logger, application, migrationWindowService, contactsAccountMigrationWindowService)
        {
            // The command has no can-execute check, so it can always run.
            SendDiagnosticLogsCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(() =>
            {
                issueReportDialogService.ShowSendDiagnosticLogsDialog(QuareFen.IssueReporting.IssueReportEntryPoint.OfficeMenu);
            });

            IsSendDiagnosticLogsEnabled = sendDiagnosticLogsConfigProvider.IsSendDiagnosticLogsEnabled();
            // The handler ignores the event data and asks the provider again. Because SetProperty
            // raises nothing for an unchanged value, repeated Changed events with the same setting
            // do not notify the view.
            sendDiagnosticLogsConfigProvider.Changed += delegate
            {
                IsSendDiagnosticLogsEnabled = sendDiagnosticLogsConfigProvider.IsSendDiagnosticLogsEnabled();
            };
        }

        public System.Windows.Input.ICommand SendDiagnosticLogsCommand { get; }

        public bool IsSendDiagnosticLogsEnabled
        {
            get { return isSendDiagnosticLogsEnabled; }
            private set { SetProperty(ref isSendDiagnosticLogsEnabled, value); }
        }

        private Organizer.Wpf.Enums.SortType mailMessagesSortType;
        /// <summary>
        /// Raises a notification only on an actual change, like the filter-columns property below.
        /// </summary>
        public Organizer.Wpf.Enums.SortType MailMessagesSortType
        {
            get { return mailMessagesSortType; }
            set
            {
                if (mailMessagesSortType != value)
                {
                    mailMessagesSortType = value;
                    RaisePropertyChanged(nameof(MailMessagesSortType));
                }
            }
        }

        private Organizer.Wpf.Enums.FilterColumns mailMessagesFilterColumns;
        public Organizer.Wpf.Enums.FilterColumns MailMessagesFilterColumns
        {
            get { return mailMessagesFilterColumns; }
            set
            {
                if (mailMessagesFilterColumns != value)
                {
                    mailMessagesFilterColumns = value;
                    RaisePropertyChanged(nameof(MailMessagesFilterColumns));
                }
            }
        }

        /// <summary>
        /// The setter is private, so only this class can change the current folder.
        /// </summary>
        public OfficeSuite.Mail.Storage.Entities.Folder CurrentFolder
        {
            get { return currentFolder; }
            private set
            {
                if (currentFolder != value)
                {
                    currentFolder = value;
                    RaisePropertyChanged(nameof(CurrentFolder));
                }
            }
        }
    }
}
