using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Tests.Organizer.Storage;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Alarms;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Xunit;
using static OfficeSuite.Tests.Calendar.CalendarDatasetEventListenerTests;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The Organizer's application object as the program asks for it (IMailApplication): the accounts it
    /// keeps, the default account and the shutdown.
    /// </summary>
    public class OrganizerApplicationTests
    {
        private sealed class OrganizerAccount : IOrganizerAccount
        {
            public OrganizerAccount(Account account, int order, bool isLocal = false)
            {
                Account = account;
                AccountOrder = order;
                IsLocal = isLocal;
            }

            public Account Account { get; }
            public OfficeSuite.Organizer.Common.Enums.AccountType AccountType => default;
            public int AccountOrder { get; set; }
            public bool IsLocal { get; }
            public bool IsTemp => false;
            public int Shutdowns { get; private set; }
            public void Load() { }
            public void Run() { }
            public List<object> Accounts { get; } = new List<object>();
            public T GetAccount<T>() where T : class => Accounts.OfType<T>().FirstOrDefault();
            public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults) { }
            public Task ShutdownAsync() { Shutdowns++; return Task.CompletedTask; }
            public Task DisconnectFromDatabaseAsync() => Task.CompletedTask;
            public Task DeleteAccountCredentialsAsync() => Task.CompletedTask;
            public Task StartLocalServicesAsync() => Task.CompletedTask;
            public Task StopLocalServicesAsync() => Task.CompletedTask;
            public Task GoOnlineAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task GoOfflineAsync(OfflineReason offlineReason, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public IEnumerator<IAccount> GetEnumerator() => Enumerable.Empty<IAccount>().GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private readonly Dictionary<Account, OrganizerAccount> made = new Dictionary<Account, OrganizerAccount>();
        private readonly Account local = new Account(1, "local");
        private readonly Account first = new Account(2, "first");
        private readonly Account second = new Account(3, "second");

        private IMailApplication Start(IApplicationSettingsService settings = null, Lazy<IMailCompositionService> composition = null, params object[] accounts)
        {
            return new OrganizerApplication(new StorageFixture.RecordingLogger(), null, null, composition,
                account =>
                {
                    var organizerAccount = made[account] = new OrganizerAccount(account, account.Id == 1 ? 100 : 10 - account.Id, account.Id == 1);
                    organizerAccount.Accounts.AddRange(accounts);
                    return organizerAccount;
                }, settings, null, null, null, null, null);
        }

        /// <summary>
        /// A reminder that a calendar account triggers is told as the application's, with its account, and so reaches
        /// the reminders window's list (AlarmsWindowService adds what the application tells to it).
        /// </summary>
        [Fact]
        public void A_triggered_alarm_reaches_the_alarms_window_view_model()
        {
            var calendar = new Events<ICalendarAccount>(call => call.MethodName == "get_Account" ? first : null);
            var application = (ICalendarApplication)Start(null, null, calendar.Object);
            application.AddAccount(first);
            var alarms = new AlarmsViewModel(new AlarmSnoozeViewModel(), configuration => new AlarmViewModel(configuration,
                new Events<OfficeSuite.Organizer.Wpf.ServiceInterfaces.IDateTimeFormatterService>(call => "").Object,
                application, new Events<ITimeChangedService>(call => null).Object, new Events<ILocalizationService>(call => null).Object));
            application.AlarmsTriggered += (sender, e) => alarms.AddAlarms(e.Alarms, e.Account, e.IsInitial);

            var start = DateTime.UtcNow.AddMinutes(10);
            var dentist = new CalendarEvent { Id = 4, ComponentIdentifier = "dentist", Summary = "Dentist", FolderId = 3, StartDate = start.Ticks, EndDate = start.AddHours(1).Ticks };
            var due = CalendarAlarm.FromCalendarEvent(new CalendarEventReminderMetadata
            {
                NextReminderDateTime = start.AddMinutes(-15), NextReminderEventOccurrence = start.Ticks, SnoozedReminders = ""
            }, dentist).GetFirstDueAlarm(start);
            calendar.Raise(nameof(ICalendarAccount.AlarmsTriggered), new CalendarAlarmsTriggeredAction { Account = first, Alarms = new[] { due }, IsInitial = true });

            var alarm = Assert.Single(alarms.Alarms);
            Assert.Equal("Dentist", alarm.AlarmTitle);
            Assert.Same(first, alarm.Configuration.Account);
            Assert.Same(alarm, alarms.SelectedAlarm);
        }

        /// <summary>
        /// Accepting an invitation answers the event in the account's calendar (asked to mail the organizer), and the
        /// reply mail that the calendar then builds goes out through the same account's mail: into its outbox, sent.
        /// </summary>
        [Fact]
        public void Accepting_an_invitation_answers_the_event_and_sends_the_reply_mail()
        {
            var answers = new List<object[]>();
            var events = new Events<IEventDataService>(call => { answers.Add(call.Args); return true; });
            var calendar = new Events<ICalendarAccount>(call => call.MethodName == "get_Events" ? events.Object : call.MethodName == "get_Account" ? first : null);
            var outbox = new OfficeSuite.Mail.Storage.Entities.Folder { Id = 5 };
            var saved = new List<MailMessageSummary>();
            int sends = 0;
            var folders = new Events<OfficeSuite.Mail.Core.ServiceInterfaces.IFolderDataService>(call => call.MethodName == "get_OutboxFolder" ? outbox : null);
            var messages = new Events<OfficeSuite.Mail.Core.ServiceInterfaces.IMailMessageDataService>(call => { saved.Add((MailMessageSummary)call.Args[0]); return null; });
            var mail = new Events<IMailAccount>(call => call.MethodName switch
            {
                "get_Folders" => folders.Object,
                "get_MailMessages" => messages.Object,
                "SendOutboxMessages" => Task.FromResult(++sends),
                _ => null,
            });
            var composition = new Events<IMailCompositionService>(call => new MailMessageSummary { Subject = ((EmailData)call.Args[1]).Subject });
            var application = Start(null, new Lazy<IMailCompositionService>(() => composition.Object), calendar.Object, mail.Object);
            application.AddAccount(first);

            application.AcceptInvitationByEventId(first, 42, 0, sendEmail: true);
            calendar.Raise(nameof(ICalendarAccount.InvitationEmailCreated), new EmailCreatedEventArgs { EmailData = new EmailData { Subject = "Accepted: Stand-up" } });

            Assert.Equal(new object[] { 42ul, 0L, ParticipationStatus.Accepted, true }, Assert.Single(answers));
            var reply = Assert.Single(saved);
            Assert.Equal("Accepted: Stand-up", reply.Subject);
            Assert.Equal(outbox.Id, reply.FolderId);
            Assert.Equal(1, sends);
        }

        [Fact]
        public async Task Accounts_keep_their_order_and_the_default_moves_on_when_it_is_removed()
        {
            IMailApplication application = Start();
            var defaults = new List<Account>();
            application.DefaultAccountChanged += (s, e) => defaults.Add(e.Account);

            application.AddAccount(local);
            application.AddAccount(first);
            application.AddAccount(second);
            application.AddAccount(first);

            Assert.Equal(new[] { second, first, local }, application.AllAccounts);
            Assert.Equal(new[] { second, first }, application.UserAccounts);
            Assert.Same(first, application.DefaultAccount);

            await application.RemoveAccountAsync(first);

            Assert.Same(second, application.DefaultAccount);
            Assert.Equal(new[] { first, second }, defaults);
            Assert.Equal(1, made[first].Shutdowns);
            Assert.Equal(new[] { second, local }, application.GetAccounts());
        }

        [Fact]
        public void The_stored_default_account_becomes_the_default_when_it_comes_and_a_new_default_is_stored()
        {
            var settings = new OrganizerAccountTests.Settings();
            settings.SetValue(ApplicationSettingsDefinitions.DefaultAccountGuid, "second");
            IMailApplication application = Start(settings);

            application.AddAccount(first);
            Assert.Same(first, application.DefaultAccount);
            Assert.Equal("second", settings.GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid));

            application.AddAccount(second);
            Assert.Same(second, application.DefaultAccount);

            application.DefaultAccount = first;
            Assert.Equal("first", settings.GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid));
        }

        [Fact]
        public async Task Shutdown_starts_once_and_shuts_every_account_down()
        {
            IMailApplication application = Start();
            application.AddAccount(local);
            application.AddAccount(first);
            int starting = 0;
            application.ShutdownStarting += (s, e) => starting++;

            await application.ShutdownAsync();
            await application.ShutdownAsync();

            Assert.True(application.HasShutdownStarted);
            Assert.Equal(1, starting);
            Assert.Equal(1, made[local].Shutdowns);
            Assert.Equal(1, made[first].Shutdowns);
        }
    }
}
