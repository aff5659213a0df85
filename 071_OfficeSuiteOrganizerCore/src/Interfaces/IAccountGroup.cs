using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Represents a group of email addresses.
    /// </summary>
    public interface IAccountGroup : IHasAccount, IHasUid
    {
        /// <summary>
        /// The name of the group.
        /// </summary>
        string Name { get; }
    }
}
