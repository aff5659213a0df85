/*
 * Exposes the email address and the display name of the current account as plain strings.
 */
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IAccountEmailAddressService
    {
        string GetCurrentAccountEmailAddress();

        string GetCurrentAccountDisplayName();
    }
}
