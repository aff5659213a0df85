/*
 * Exposes the AccountItem that identifies an object within its account.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasAccountItem
    {
        AccountItem AccountItem { get; }
    }
}
