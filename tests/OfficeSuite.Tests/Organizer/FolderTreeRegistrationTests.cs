using System;
using System.Collections.Generic;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Tests.Calendar;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The contacts and calendar folder trees as their registrations join them: checking a folder made by the registered
    /// factory reaches the stream that the tree view listens on (keyed Contacts or Calendar), which fills its checked
    /// items and so the contacts list or the calendar's events.
    /// </summary>
    [Collection("ServiceLocator")]
    public class FolderTreeRegistrationTests
    {
        [Fact]
        public void CheckingARegisteredContactsFolder_ReachesTheContactsTreesStream()
        {
            var scope = ServiceScope.CreateApplicationScope();
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<IContactsApplication>(new CalendarDatasetEventListenerTests.Events<IContactsApplication>(call => null).Object);
            var provider = scope.BuildServiceProvider();
            var events = new List<TreeEventArgs>();
            provider.GetService<IObservable<TreeEventArgs>>("Contacts").Subscribe(new Observer(events.Add));
            var account = new CalendarDatasetEventListenerTests.Events<IContactsAccount>(
                call => call.MethodName == "get_Account" ? new Account(4, "9a1b2c3d-4e5f-4a6b-8c7d-000000000004") : (object)false).Object;

            var folder = provider.GetService<Func<IContactsAccount, Folder, bool, ContactsFolderViewModel>>()(account, new Folder { Name = "Work" }, true);
            folder.IsChecked = folder.IsChecked != true;

            Assert.Contains(events, e => e.EventType == TreeEventType.ItemChecked && e.Data == folder);
        }

        [Fact]
        public void CheckingARegisteredCalendarFolder_ReachesTheCalendarTreesStream()
        {
            var scope = ServiceScope.CreateApplicationScope();
            OfficeSuite.Calendar.Wpf.RegistrationExtensions.AddCalendarPresentationServices(scope.Services);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<OfficeSuite.Calendar.Core.ICalendarApplication>(new CalendarDatasetEventListenerTests.Events<OfficeSuite.Calendar.Core.ICalendarApplication>(call => null).Object);
            var provider = scope.BuildServiceProvider();
            var events = new List<TreeEventArgs>();
            provider.GetService<IObservable<TreeEventArgs>>("Calendar").Subscribe(new Observer(events.Add));
            var account = new CalendarDatasetEventListenerTests.Events<OfficeSuite.Calendar.Core.ICalendarAccount>(
                call => call.MethodName == "get_Account" ? new Account(5, "9a1b2c3d-4e5f-4a6b-8c7d-000000000005") : (object)false).Object;

            var folder = provider.GetService<Func<OfficeSuite.Calendar.Core.ICalendarAccount, OfficeSuite.Calendar.Storage.Entities.Folder, bool, OfficeSuite.Calendar.Wpf.Controls.TreeView.CalendarFolderViewModel>>()(
                account, new OfficeSuite.Calendar.Storage.Entities.Folder { Name = "Work" }, true);
            folder.IsChecked = folder.IsChecked != true;

            Assert.Contains(events, e => e.EventType == TreeEventType.ItemChecked && e.Data == folder);
        }

        private sealed class Observer : IObserver<TreeEventArgs>
        {
            private readonly Action<TreeEventArgs> next;

            public Observer(Action<TreeEventArgs> next) => this.next = next;

            public void OnNext(TreeEventArgs value) => next(value);

            public void OnError(Exception error) => throw error;

            public void OnCompleted()
            {
            }
        }
    }
}
