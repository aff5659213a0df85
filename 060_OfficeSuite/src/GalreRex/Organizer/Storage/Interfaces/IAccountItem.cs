using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    /// <summary>
    /// Defines the interface which must be implemented by any object part of an account.
    /// </summary>
    public interface IAccountItem
    {
        /// <summary>
        /// Returns the ID of the item, unique per its account.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Returns the account item belongs to.
        /// </summary>
        Account Account { get; }
    }
}
