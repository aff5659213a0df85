using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// The contact window's view model as the contacts registrations (AddContactsPresentationServices) hand it to the
    /// window services: the factory builds it on the given account and contact, editable as the caller asks.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ContactWindowRegistrationTests
    {
        private static readonly Account Account = new Account(4, "9a1b2c3d-4e5f-4a6b-8c7d-000000000004");

        [Fact]
        public void TheRegisteredContactViewModelFactory_OpensTheContactOnItsAccount_EditableAsAsked()
        {
            var scope = ServiceScope.CreateApplicationScope();
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<IAggregateContactsService>(new ContactViewModelTests.Folders());
            var factory = scope.BuildServiceProvider().GetService<Func<Account, Contact, bool, IContactViewModel>>();

            var contact = new Contact { Id = 7, FolderId = 3, FirstName = "Anna", LastName = "Berg" };
            var readOnly = factory(Account, contact, false);
            var editable = factory(Account, contact, true);

            Assert.Equal("Anna Berg", readOnly.FullName);
            Assert.Equal(Account, readOnly.Account);
            Assert.False(readOnly.CanEdit);
            Assert.True(editable.CanEdit);
        }
    }
}
