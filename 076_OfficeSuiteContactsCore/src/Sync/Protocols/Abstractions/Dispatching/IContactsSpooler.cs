using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;

/// <summary>
/// The queue of a contacts account's sync commands (local or CardDAV).
/// </summary>
public interface IContactsSpooler : ISpooler
{
}
