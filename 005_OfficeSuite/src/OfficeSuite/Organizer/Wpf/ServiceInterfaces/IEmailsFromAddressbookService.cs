/*
 * Shows the address book and returns the recipients picked there as view models.
 */
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IEmailsFromAddressbookService
    {
        IEnumerable<RecipientViewModel> ShowAddressbook();
    }
}
