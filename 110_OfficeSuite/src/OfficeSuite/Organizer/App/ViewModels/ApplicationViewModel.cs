/*
 * Holds the organizer window's top-level state: which shell is shown for the selected main layout,
 * the commands the window binds to, and how account sign-in and certificate errors are handled.
 * The layout commands only change LayoutSettings.MainLayoutType. A one-way binding then turns that
 * value into the matching shell and assigns CurrentShellViewModel. Application authentication
 * errors, the login command and RunOnStartup all end in OnShowLoginWindowExecutedAsync. That
 * method takes the affected accounts offline, shows one dialog at a time under a shared semaphore,
 * and on success brings them back online and synchronizes them. When the application starts
 * shutting down, the layout settings are saved and the error handlers are detached.
 */
using CommonServiceLocator;
using Microsoft.Win32;
using QuareFen;
using QuareFen.Wpf.Dialogs;
using MiraLor.Localization;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.App.Actions;
using OfficeSuite.Organizer.App.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Organizer.App.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Organizer.App.ViewModels
{
    public class ApplicationViewModel : BindableBase, ICleanup
    {
        #region Readonly private fields

        private readonly ILogger logger;
        private readonly IMainLayoutViewModelProvider mainLayoutViewModelProvider;
        private readonly IApplication application;
        private readonly ICalendarHostDataService calendarHostDataService;
        private readonly IChangeLoginWindowService changeLoginWindowService;
        private readonly IImportWizardWindowFactory importWizardWindowFactory;

        #endregion

        #region Private fields

        private ShellViewModelBase currentShellViewModel;
        private readonly List<IBinding> bindings = new List<IBinding>();
        /// <summary>
        /// Shared by the login flow and the certificate prompt. With a count of 1 it admits one
        /// holder across awaits, so those dialogs open one after another.
        /// </summary>
        private readonly SemaphoreSlim authenticationErrorLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Set by the first RunOnStartup call, so later calls return at once.
        /// </summary>
        private bool startupRun;

        #endregion

        #region Constructors

        /// <summary>
        /// The first shell is resolved from the saved layout before the binding exists. Commands
        /// and event handlers are wired after that. The shutdown handler is a weak subscription,
        /// while the two error events are ordinary subscriptions that Cleanup removes.
        /// </summary>
        public ApplicationViewModel(ILogger logger, ILayoutSettings layoutSettings, IMainLayoutViewModelProvider mainLayoutViewModelProvider, IApplication application, IAlarmsWindowService alarmsWindowService, ICalendarHostDataService calendarHostDataService, IChangeLoginWindowService changeLoginWindowService, IHelpService helpService, IImportWizardWindowFactory importWizardWindowFactory)
        {
            this.mainLayoutViewModelProvider = mainLayoutViewModelProvider;
            this.application = application;
            this.calendarHostDataService = calendarHostDataService;
            this.changeLoginWindowService = changeLoginWindowService;
            this.importWizardWindowFactory = importWizardWindowFactory;

            CurrentShellViewModel = mainLayoutViewModelProvider.GetShellViewModel(layoutSettings.MainLayoutType);

            this.logger = logger;

            LayoutSettings = layoutSettings;

            // One-way from the settings. Each later change of MainLayoutType is converted through
            // the provider into that layout's shell and assigned to CurrentShellViewModel, whose
            // setter moves the active print command.
            bindings.Add(LayoutSettings.BindProperty(l => l.MainLayoutType).ToProperty(this, s => s.CurrentShellViewModel, Mode.OneWay).Convert(mainLayoutViewModelProvider.GetShellViewModel));

            // The argument is cast straight to MainLayoutType, so a value of another type throws
            // InvalidCastException.
            ChangeMainLayoutTypeCommand = new DelegateCommand<object>(mainLayoutType => LayoutSettings.MainLayoutType = (MainLayoutType)mainLayoutType);
            SwitchMainLayoutTypeCommand = new DelegateCommand(OnSwitchMainLayoutTypeCommand) { IsActive = true };
            ViewEventInCalendarCommand = new DelegateCommand<SelectEventNotification>(ViewEventInCalendarExecute) { IsActive = true };
            ShowLoginWindowCommand = new DelegateCommand<AuthenticationFailedData>(OnShowLoginWindowExecuted) { IsActive = true };
            ShowHelpCommand = new DelegateCommand(helpService.ShowHelp) { IsActive = true };
            // The parameter is the ImportGroupType that the wizard opens on; the launcher keeps the
            // wizard closed while the "Import" feature is locked.
            ImportCommand = new DelegateCommand<object>(importGroupType => new StartImportWizardAction { ImportWizardWindowFactory = this.importWizardWindowFactory }.StartImportWizard((ImportGroupType)importGroupType)) { IsActive = true };

            // Alarms are watched from construction onwards, whichever shell is shown.
            alarmsWindowService.StartListeningForAlarms();

            // The weak subscription does not let the application hold this view model alive
            // through this handler. Settings are saved before Cleanup detaches the error handlers.
            WeakEventManager<IApplication, EventArgs>.AddHandler(application, nameof(application.ShutdownStarting), (s, e) =>
            {
                LayoutSettings.Save();
                Cleanup();
            });

            // Both handlers are removed again in Cleanup. The second subscription requires the
            // application to also implement IMailApplication.
            application.AccountAuthenticationError += OnAuthenticationError;
            (application as IMailApplication).MailAccountCertificateValidationError += Application_MailAccountCertificateValidationError;
        }

        /// <summary>
        /// Cycles through the values in the order Enum.GetValues returns them (by underlying value)
        /// and wraps from the last to the first. With three values and the current one at index 1,
        /// the next is index 2; from index 2 it wraps to index 0. A value not found gives index -1,
        /// and -1 + 1 selects index 0.
        /// </summary>
        private void OnSwitchMainLayoutTypeCommand()
        {
            var mainLayoutTypes = (MainLayoutType[])Enum.GetValues(typeof(MainLayoutType));
            var currentIndex = Array.IndexOf(mainLayoutTypes, LayoutSettings.MainLayoutType);

            if (currentIndex == mainLayoutTypes.Length - 1)
            {
                LayoutSettings.MainLayoutType = mainLayoutTypes[0];
                return;
            }

            LayoutSettings.MainLayoutType = mainLayoutTypes[currentIndex + 1];
        }

        #endregion

        #region Public Properties

        public ILayoutSettings LayoutSettings { get; set; }

        public ShellViewModelBase CurrentShellViewModel
        {
            get
            {
                return currentShellViewModel;
            }
            set
            {
                // The window's Print runs the shown shell's print (the calendar's registers with it), not a hidden one's.
                if (currentShellViewModel != null)
                {
                    currentShellViewModel.PrintCommand.IsActive = false;
                }

                // SetProperty raises PropertyChanged only when the shell differs. The print flags
                // are set either way, so assigning the same shell leaves its command active.
                SetProperty(ref currentShellViewModel, value);
                if (value != null)
                {
                    value.PrintCommand.IsActive = true;
                }
            }
        }

        /// <summary>
        /// Both properties look the shell up by layout type on every access. A provider result of
        /// another type gives null.
        /// </summary>
        public MailShellViewModel MailShellViewModel => mainLayoutViewModelProvider.GetShellViewModel(MainLayoutType.Mail) as MailShellViewModel;
        public CalendarShellViewModel CalendarShellViewModel => mainLayoutViewModelProvider.GetShellViewModel(MainLayoutType.Calendar) as CalendarShellViewModel;

        /// <summary>
        /// Switches to the calendar view and focuses the event named by the notification's first
        /// entry. Nothing happens when either the appointment or the account cannot be found.
        /// </summary>
        private void ViewEventInCalendarExecute(SelectEventNotification notification)
        {
            // Only the first entry is used. An empty list, or a first entry that is not
            // EventNotificationData, does nothing.
            if (notification.Events.FirstOrDefault() is EventNotificationData eventData)
            {
                // The layout switches to the calendar even when the event is not found afterwards.
                ChangeMainLayoutTypeCommand.Execute(MainLayoutType.Calendar);

                var account = application.GetAccount<ICalendarAccount>(eventData.Account);
                var dataset = account?.Events.GetEventDataset(eventData.EventId);
                // An entry with the exact id is preferred; otherwise the dataset's Root is used.
                var appointment = dataset?.FirstOrDefault(e => e.Id == eventData.EventId) ?? dataset?.Root;

                if (appointment != null && account != null)
                {
                    // An unchecked folder holding the event is checked and stored through
                    // UpdateFolder, with true as the second argument.
                    if (account.Folders.GetFolder(appointment.FolderId) is Folder appointmentFolder && appointmentFolder.IsChecked != true)
                    {
                        appointmentFolder.IsChecked = true;
                        account.Folders.UpdateFolder(appointmentFolder, true);
                    }

                    // A non-zero recurrence id means one occurrence of a recurring event. If no
                    // stored exception matches it, the occurrence is made from the series.
                    if (eventData.RecurrenceId != 0 && appointment.RecurrenceId != eventData.RecurrenceId)
                    {
                        // Without a root, the appointment found above is kept.
                        appointment = dataset.FirstOrDefault(e => e.RecurrenceId == eventData.RecurrenceId)
                            ?? (dataset.HasRoot ? dataset.CreateOccurrence(eventData.RecurrenceId, account.Settings.RecurrenceChildrenHasSameRemoteIdAsRoot) : appointment);
                    }

                    // The occurrence id is built from the notification's account, event id and
                    // recurrence id, not from the resolved appointment's fields.
                    CalendarShellViewModel.CalendarScheduleViewModel2.FocusedAppointment = new FocusedAppointment(ToOccurrence(eventData, appointment, account));
                }
            }
        }

        /// <summary>
        /// The schedule's occurrence of a stored event: its id as the schedule loads it (the series' id with the
        /// occurrence's recurrence id), its times in local time (an all-day event's as stored) and its calendar's colour.
        /// </summary>
        private static Occurrence ToOccurrence(EventNotificationData eventData, CalendarEvent calendarEvent, ICalendarAccount account)
        {
            // OccurrenceType is Overridden for every non-zero recurrence id, whether a stored
            // exception or an occurrence made from the series was found. IsMeeting is true when
            // there is at least one attendee. Color is null when the event's folder is not found.
            return new Occurrence
            {
                Id = new OccurrenceId(eventData.Account, eventData.EventId, eventData.RecurrenceId),
                TimeSpan = calendarEvent.IsAllDay
                    ? new DateTimeSpan(calendarEvent.StartDateTime, calendarEvent.EndDateTime)
                    : new DateTimeSpan(OfficeSuite.Organizer.Core.DateTimeExtensions.FromUtcToLocalTimeZone(calendarEvent.StartDateTime), OfficeSuite.Organizer.Core.DateTimeExtensions.FromUtcToLocalTimeZone(calendarEvent.EndDateTime)),
                Name = calendarEvent.Summary,
                AllDayEvent = calendarEvent.IsAllDay,
                OccurrenceType = eventData.RecurrenceId != 0 ? OccurrenceType.Overridden : OccurrenceType.Single,
                Location = calendarEvent.Location,
                OrganizerName = calendarEvent.OrganizerDisplayName,
                OrganizerAddress = OfficeSuite.Calendar.Core.DataServices.EmailAddressExtensions.GetOrganizerEmail(calendarEvent),
                IsReadOnly = false,
                FolderId = calendarEvent.FolderId,
                Transparency = calendarEvent.Transparency,
                EventStatus = ParticipationStatus.None,
                AttendeeStatus = null,
                Color = account.Folders.GetFolder(calendarEvent.FolderId)?.Color,
                IsMeeting = calendarEvent.Attendees.Count > 0,
                ComponentId = calendarEvent.ComponentIdentifier,
            };
        }

        public ContactsShellViewModel ContactsShellViewModel
        {
            get
            {
                // Resolved from the service locator on each access, not through the layout
                // provider like the mail and calendar shells.
                return ServiceLocator.Current.GetInstance<ContactsShellViewModel>();
            }
        }

        #endregion

        #region Authentication Error

        /// <summary>
        /// Routes the application event into the same flow as the login command. The task is
        /// started without being awaited, and the logger is handed to Forget.
        /// </summary>
        private void OnAuthenticationError(object sender, AccountAuthenticationErrorEventArgs eventArgs)
        {
            OnShowLoginWindowExecutedAsync(new AuthenticationFailedData(eventArgs.Account, eventArgs.AccountType, eventArgs.ConnectionType)).Forget(logger);
        }

        private void OnShowLoginWindowExecuted(AuthenticationFailedData eventArgs)
        {
            OnShowLoginWindowExecutedAsync(eventArgs).Forget(logger);
        }

        /// <summary>
        /// Worked case: a mail error for an account whose host needs no separate calendar
        /// credentials takes both mail and calendar (and contacts, if present) offline, shows one
        /// dialog, then brings all of them back online. A calendar error is handled only when its
        /// host needs separate credentials, and then only the calendar side and contacts are
        /// touched.
        /// </summary>
        private async Task OnShowLoginWindowExecutedAsync(AuthenticationFailedData eventArgs)
        {
            // Stays null unless a dialog ran; only true triggers reconnection.
            bool? result = null;

            IMailAccount mailAccount = application.GetAccount<IMailAccount>(eventArgs.Account);
            ICalendarAccount calendarAccount = application.GetAccount<ICalendarAccount>(eventArgs.Account);
            IContactsAccount contactsAccount = application.GetAccount<IContactsAccount>(eventArgs.Account);

            IAccount account = null;
            // Any other account type leaves account null, and the method does nothing.
            if (eventArgs.AccountType == OfficeSuite.Organizer.Common.Enums.AccountType.Mail)
            {
                account = mailAccount;
            }
            else if (eventArgs.AccountType == OfficeSuite.Organizer.Common.Enums.AccountType.Calendar)
            {
                account = calendarAccount;
            }

            // An account that is online, with an offline reason other than a failed
            // authentication, is skipped.
            if (account != null && (!account.IsOnline || account.OfflineReason == OfflineReason.AuthenticationFailed))
            {
                var calendarRequiresDifferentCredentials = CalendarAccountRequiresDifferentCredentials(eventArgs.Account);

                // A calendar error whose host needs no separate credentials ends here without a
                // dialog.
                if (calendarRequiresDifferentCredentials || account is IMailAccount)
                {
                    try
                    {
                        // A second error waits here until the first dialog has closed.
                        await authenticationErrorLock.WaitAsync();

                        // With shared credentials, the mail and calendar accounts go offline
                        // together before the dialog.
                        if (!calendarRequiresDifferentCredentials)
                        {
                            await mailAccount.GoOfflineAsync(OfflineReason.AuthenticationFailed, CancellationToken.None);
                            await calendarAccount.GoOfflineAsync(OfflineReason.AuthenticationFailed, CancellationToken.None);
                        }
                        else
                        {
                            await account.GoOfflineAsync(OfflineReason.AuthenticationFailed, CancellationToken.None);
                        }

                        if (contactsAccount != null)
                        {
                            await contactsAccount.GoOfflineAsync(OfflineReason.AuthenticationFailed, CancellationToken.None);
                        }

                        // OAuth accounts get the Gmail dialog, which is always passed the mail
                        // account, even for a calendar error.
                        if (account.IsOauth)
                        {
                            result = await changeLoginWindowService.ShowGmailDialog(mailAccount, eventArgs.ConnectionType);
                        }
                        else
                        {
                            result = await changeLoginWindowService.ShowDialog(account, eventArgs.ConnectionType);
                        }
                    }
                    finally
                    {
                        authenticationErrorLock.Release();
                    }

                    // Reconnection runs after the semaphore is released, so a waiting dialog can
                    // open while these accounts resynchronize.
                    if (result == true)
                    {
                        // Mirrors the offline step: the same accounts come back, and each goes
                        // online before it synchronizes.
                        if (!calendarRequiresDifferentCredentials)
                        {
                            await mailAccount.GoOnlineAsync(CancellationToken.None);
                            await mailAccount.SynchronizeAsync(CancellationToken.None);

                            await calendarAccount.GoOnlineAsync(CancellationToken.None);
                            await calendarAccount.SynchronizeAsync(CancellationToken.None);
                        }
                        else
                        {
                            await account.GoOnlineAsync(CancellationToken.None);
                            await account.SynchronizeAsync(CancellationToken.None);
                        }

                        if (contactsAccount != null)
                        {
                            await contactsAccount.GoOnlineAsync(CancellationToken.None);
                            await contactsAccount.SynchronizeAsync(CancellationToken.None);
                        }
                    }
                }
            }
        }

        private bool CalendarAccountRequiresDifferentCredentials(Account account)
        {
            var result = false;

            var mailAddress = application.GetMailAddress(account);

            if (!string.IsNullOrEmpty(mailAddress))
            {
                MailAddress calendarMailAddress = new MailAddress(mailAddress);
                var hostData = calendarHostDataService.GetHostDataMatches(calendarMailAddress.Host)?.FirstOrDefault();
                var differentCredentialsForCalendarAccount = hostData?.RequiresCredentials ?? false;

                if (differentCredentialsForCalendarAccount)
                {
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Holds the same semaphore as the login flow, so a certificate prompt never overlaps a
        /// login dialog. A sender that is not an IMailAccount passes a null account.
        /// </summary>
        private async void Application_MailAccountCertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
        {
            await authenticationErrorLock.WaitAsync();
            try
            {
                await MailShellViewModel.ShowUntrustedCertificateConfirmation((sender as IMailAccount)?.Account, e.CertificateInfo);
            }
            finally
            {
                authenticationErrorLock.Release();
            }
        }

        #endregion

        /// <summary>
        /// Run by the main layout once it is loaded (its Loaded event may come again: this runs once).
        /// A mail account that starts offline because its sign-in was refused raised its error before
        /// this view model listened, so its sign-in dialog is shown now, as the error would show it.
        /// </summary>
        public void RunOnStartup()
        {
            if (startupRun)
            {
                return;
            }

            startupRun = true;
            // ToList takes a snapshot of the accounts before any dialog starts. Each call runs
            // without being awaited, so the semaphore shows the dialogs one after another.
            foreach (var mailAccount in application.GetAccounts<IMailAccount>().Where(a => a.OfflineReason == OfflineReason.AuthenticationFailed).ToList())
            {
                OnShowLoginWindowExecuted(new AuthenticationFailedData(mailAccount.Account, OfficeSuite.Organizer.Common.Enums.AccountType.Mail, OfficeSuite.Organizer.Common.Enums.ConnectionType.Inbound));
            }
        }

        #region ICleanup

        public void Cleanup()
        {
            // Only the two error subscriptions are removed. The weak shutdown handler and the
            // bindings list are not touched.
            application.AccountAuthenticationError -= OnAuthenticationError;
            (application as IMailApplication).MailAccountCertificateValidationError -= Application_MailAccountCertificateValidationError;
        }

        #endregion

        #region Public Commands

        public DelegateCommand<object> ChangeMainLayoutTypeCommand { get; set; }
        public DelegateCommand<SelectEventNotification> ViewEventInCalendarCommand { get; set; }
        public DelegateCommand SwitchMainLayoutTypeCommand { get; set; }
        public DelegateCommand<AuthenticationFailedData> ShowLoginWindowCommand { get; set; }
        public DelegateCommand ShowHelpCommand { get; set; }
        public DelegateCommand<object> ImportCommand { get; set; }
        #endregion

    }
}
