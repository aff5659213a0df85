using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ActivationEventArgs = GalreRex.DesktopNotifications.ActivationEventArgs;
using DesktopNotificationContext = GalreRex.DesktopNotifications.DesktopNotificationContext;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DesktopNotifications;
using OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration;
using OfficeSuite.Tests.Organizer.Storage;
using Windows.ApplicationModel.Activation;
using Windows.UI.Notifications;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Shell
{
    /// <summary>
    /// The Organizer's presentation services and desktop notifications (005) as its composition root, 099's
    /// DependencyConfig, joins them. The test adds what the other registrations give (the application settings, the
    /// logger).
    /// </summary>
    [Collection("ServiceLocator")]
    public class OrganizerPresentationRegistrationTests
    {
        private static OfficeSuite.DependencyInjection.IServiceProvider Started(IApplicationSettingsService settings, bool isWindows10OrHigher = true)
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<IApplicationSettingsService>(settings);
            scope.Services.AddSingleton<ILogger>(new StorageFixture.RecordingLogger());
            scope.Services.AddOrganizerPresentationServices()
                .AddDesktopNotifications(provider => "OfficeSuite.Mail", () => isWindows10OrHigher);
            return scope.BuildContainer().ServiceProvider;
        }

        /// <summary>
        /// The main window's layout: a change of arrangement is stored at once with the pane sizes and zoom levels, and
        /// the next start reads them back; a size within the tolerance of the current one is no change.
        /// </summary>
        [Fact]
        public void The_layout_chosen_is_stored_with_its_sizes_and_zoom_and_read_back_at_the_next_start()
        {
            var settings = new OrganizerAccountTests.Settings();
            var first = Started(settings).GetService<ILayoutSettings>();
            first.Load();
            Assert.Equal(MainLayoutType.Mail, first.MainLayoutType);
            Assert.Equal(100.0, first.MainWindowMailViewerZoomLevel);

            var changed = new List<string>();
            first.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            first.VerticalLayoutMailListView = 320;
            first.VerticalLayoutMailListView = 320.0005;
            first.MainWindowMailViewerZoomLevel = 150;
            first.MailLayoutOptions = MailLayoutOptions.HideReadingPanel;
            first.MainLayoutType = MainLayoutType.Calendar;
            Assert.Equal(new[] { "VerticalLayoutMailListView", "MainWindowMailViewerZoomLevel", "MailLayoutOptions", "MainLayoutType" }, changed);

            var next = Started(settings).GetService<ILayoutSettings>();
            next.Load();
            Assert.Equal(MainLayoutType.Calendar, next.MainLayoutType);
            Assert.Equal(320, next.VerticalLayoutMailListView);
            Assert.Equal(150, next.MainWindowMailViewerZoomLevel);
            Assert.Equal(MailLayoutOptions.HideReadingPanel, next.MailLayoutOptions);
            Assert.Equal(100.0, next.ComposeWindowMailViewerZoomLevel);
        }

        /// <summary>
        /// The account migration wizard as its registration makes it: it opens at the chooser, whose step shares the
        /// wizard's state with the accounts it was opened with; each view of the wizard gets its own step over the state
        /// it is given, no view none, and a view that the registration does not know throws.
        /// </summary>
        [Fact]
        public void The_account_migration_wizard_opens_at_the_chooser_and_its_steps_share_its_state()
        {
            var provider = Started(new OrganizerAccountTests.Settings());
            var wizard = provider.GetService<Func<IEnumerable<OrganizerAccountViewModel>, bool, AccountMigrationViewModel>>()(new OrganizerAccountViewModel[0], true);
            var chooser = Assert.IsType<AccountMigrationChooserViewModel>(wizard.CurrentViewModel);
            Assert.Same(wizard.State, chooser.State);
            Assert.True(wizard.State.IsSingleAccount);
            Assert.Empty(wizard.State.Accounts);

            var steps = provider.GetService<Func<MigrationWizardView, MigrationWizardState, Prism.Mvvm.BindableBase>>();
            Assert.Same(wizard.State, Assert.IsType<AccountMigrationOAuthViewModel>(steps(MigrationWizardView.OAuth, wizard.State)).State);
            Assert.IsType<AccountMigrationCalendarPasswordViewModel>(steps(MigrationWizardView.CalendarPassword, wizard.State));
            Assert.Null(steps(MigrationWizardView.None, wizard.State));
            Assert.Throws<NotImplementedException>(() => steps((MigrationWizardView)99, wizard.State));
        }

        /// <summary>
        /// A toast shown through the registered notifier carries its data in its launch argument; clicked, the
        /// registered activator tells its listeners that data. Below Windows 10 nothing is shown or told.
        /// </summary>
        [Fact]
        public void A_clicked_toast_tells_its_listeners_the_data_it_was_shown_with_and_none_is_shown_below_Windows_10()
        {
            var data = new[] { new KeyValuePair<string, string>("AccountId", "3"), new KeyValuePair<string, string>("MessageId", "42") };
            var provider = Started(new OrganizerAccountTests.Settings());
            string title = "Ann " + System.Guid.NewGuid();
            Func<string, ToastNotification[]> shownWith = text => ToastNotificationManager.CreateToastNotifier().Shown.ToArray()
                .Where(toast => toast.Content.GetXml().Contains(text)).ToArray();

            provider.GetService<IDesktopNotifier>().Show(new DesktopNotificationContext { Title = title, Text = "Lunch?", Data = data });
            string launch = XDocument.Parse(Assert.Single(shownWith(title)).Content.GetXml()).Root.Attribute("launch").Value;

            var activator = provider.GetService<IToastActivator>();
            ActivationEventArgs told = null;
            activator.Activated += (sender, e) => told = e;
            activator.Activate(new ToastNotificationActivatedEventArgs(launch));
            Assert.Equal(data, told.Data);

            var older = Started(new OrganizerAccountTests.Settings(), isWindows10OrHigher: false);
            string olderTitle = "Ann " + System.Guid.NewGuid();
            older.GetService<IDesktopNotifier>().Show(new DesktopNotificationContext { Title = olderTitle, Text = "Lunch?", Data = data });
            Assert.Empty(shownWith(olderTitle));
            told = null;
            older.GetService<IToastActivator>().Activated += (sender, e) => told = e;
            older.GetService<IToastActivator>().Activate(new ToastNotificationActivatedEventArgs(launch));
            Assert.Null(told);
        }
    }
}
