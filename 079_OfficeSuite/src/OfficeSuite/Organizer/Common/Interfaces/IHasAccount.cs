/*
 * Exposes the Account that an object belongs to.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasAccount
    {
        Account Account { get; }
    }
}
