using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Looks up the mail addresses on the server that match a text; spoolers without such a directory ignore it.
    /// </summary>
    public class SearchMailAddressesCommand : ICommand<IReadOnlyList<MailAddress>>
    {
        public SearchMailAddressesCommand(string searchtext)
        {
            Searchtext = searchtext;
        }

        public string Searchtext { get; }
    }
}
