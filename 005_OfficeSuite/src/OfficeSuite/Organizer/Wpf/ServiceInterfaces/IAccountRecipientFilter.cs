/*
 * Reduces a group of recipients that share a string key to the one recipient kept for that group.
 */
using System.Linq;
using OfficeSuite.Organizer.Wpf.Core;


namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IAccountRecipientFilter
    {
        AccountRecipient FilterGroup(IGrouping<string, AccountRecipient> group);
    }
}
