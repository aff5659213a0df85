using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Tests.Calendar;
using Xunit;

namespace OfficeSuite.Tests.Contacts
{
    /// <summary>
    /// The popup of an address in a mail's header as the contacts registrations hand it to 005's
    /// MailAddressPopupHolderBehaviour: a sender that no contact holds is a new contact, and the popup's Add to contacts
    /// opens the contact creator on the mail's account with the sender's address and name.
    /// </summary>
    [Collection("ServiceLocator")]
    public class MailAddressPopupRegistrationTests
    {
        private static readonly Account Account = new Account(4, "9a1b2c3d-4e5f-4a6b-8c7d-000000000004");

        [Fact]
        public async Task TheRegisteredPopupOfAnUnknownSender_AddsItToTheContacts()
        {
            var scope = ServiceScope.CreateApplicationScope();
            OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(scope.Services);
            scope.Services.AddSingleton<ILogger>(new NullLogger());
            scope.Services.AddSingleton<IApplication>(new CalendarDatasetEventListenerTests.Events<IApplication>(call => new IContactsAccount[0]).Object);
            var opened = new List<object[]>();
            scope.Services.AddSingleton<IContactWindowService>(new CalendarDatasetEventListenerTests.Events<IContactWindowService>(call => { opened.Add(call.Args); return null; }).Object);
            scope.Services.AddSingleton<IOrganizerComposeWindowService>(provider => null);

            var popup = (MailAddressPopupViewModel)await scope.BuildServiceProvider().GetService<IMailAddressPopupService>()
                .GetMailAddressPopupViewModel("bo@example.org", "Bo Ek", Account);
            popup.OpenContactWindowCommand.Execute(null);

            Assert.True(popup.IsNew);
            Assert.Equal(new object[] { Account, "bo@example.org", "Bo Ek" }, Assert.Single(opened));
        }
    }
}
