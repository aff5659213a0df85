using System;
using System.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.MainLayout;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Tests.Calendar;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// The contacts layout's details pane as the contacts registrations hand it to DetailsMainLayoutViewModel: the
    /// factory shows the selected contact in the folder of its own account (another account has a folder of the same
    /// id), editable as asked, its e-mail addresses best first.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ContactDetailsRegistrationTests
    {
        private static readonly Account Account = new Account(4, "9a1b2c3d-4e5f-4a6b-8c7d-000000000004");

        [Fact]
        public void TheRegisteredDetailsFactory_ShowsTheContactInItsAccountsFolder_EditableAsAsked()
        {
            var scope = ServiceScope.CreateApplicationScope();
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<IAggregateContactsService>(new CalendarDatasetEventListenerTests.Events<IAggregateContactsService>(
                call => new ContactViewModelTests.Folders().GetAllFoldersExtended()).Object);
            scope.Services.AddSingleton<IContactWindowService>(new CalendarDatasetEventListenerTests.Events<IContactWindowService>(call => null).Object);
            scope.Services.AddSingleton<IOrganizerComposeWindowService>(provider => null);
            var factory = scope.BuildServiceProvider().GetService<Func<IContactsAccount, Contact, bool, ContactDetailsViewModel>>();
            var contactsAccount = new CalendarDatasetEventListenerTests.Events<IContactsAccount>(call => Account).Object;

            var contact = new Contact { Id = 7, FolderId = 3, FirstName = "Anna", LastName = "Berg" };
            contact.Emails.Add(new ContactEmail { Email = "anna@example.org", Preference = 1 });
            contact.Emails.Add(new ContactEmail { Email = "a.berg@example.org", Preference = 2 });
            var details = factory(contactsAccount, contact, false);

            Assert.Equal(7ul, details.Id);
            Assert.Equal(Account, details.Folder.Account);
            Assert.Equal("Contacts - Work", details.Folder.DisplayName);
            Assert.False(details.CanEdit);
            Assert.Equal(new[] { "a.berg@example.org", "anna@example.org" }, details.Emails.Select(e => e.Email));
        }
    }
}
