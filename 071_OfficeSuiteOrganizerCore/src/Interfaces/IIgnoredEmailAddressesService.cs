using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Described a service for storing, retrieving and deleting information about ignored email senders.
    /// </summary>
    public interface IIgnoredEmailAddressesService
    {
        /// <summary>
        /// Returns the list of ignored email senders.
        /// </summary>
        IIgnoredEmailAddresses GetIgnoredEmailAddresses();

        /// <summary>
        /// Adds the specified email addresses to the local list of ignored sender email addresses
        /// </summary>
        void AddIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses);

        /// <summary>
        /// Removes the specified email addresses from the local list of ignored sender email addresses
        /// </summary>
        void RemoveIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses);
    }
}
