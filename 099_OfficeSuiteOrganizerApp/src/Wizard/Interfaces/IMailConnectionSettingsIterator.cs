/*
 * Steps through candidate mail connection settings one at a time, exposing the current candidate
 * alongside default incoming and outgoing settings.
 */
using OfficeSuite.Organizer.App.Wizard.Services;
using OfficeSuite.Mail.Core;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces
{
    public interface IMailConnectionSettingsIterator
    {
        /// <summary>
        /// Advances asynchronously; the bool reports whether another candidate was reached.
        /// </summary>
        Task<bool> TryGetNextConnectionSettingsAsync(CancellationToken cancellationToken);

        CurrentIteratorSettings Current { get; }
        MailConnectionSettings DefaultIncomingSettings { get; }
        MailConnectionSettings DefaultOutgoingSettings { get; }
    }
}
