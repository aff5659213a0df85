using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Core.Imap;

/// <summary>
/// The identity of the IMAP spooler's own thread, which the folder synchronization checks its calls against.
/// </summary>
internal interface IImapSpoolerThreadIdentity : IThreadIdentity
{
}
