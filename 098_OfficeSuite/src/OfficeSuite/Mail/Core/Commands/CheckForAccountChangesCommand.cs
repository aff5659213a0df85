using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Compares the server's folders with the stored ones.
    /// </summary>
    public class CheckForAccountChangesCommand : ICommand<CheckForAccountChangesResult>
    {
    }

    /// <summary>
    /// Whether the folder tree needs a sync, and which stored folders may have changed on the server.
    /// </summary>
    public class CheckForAccountChangesResult
    {
        public bool NeedFolderTreeSync { get; set; }

        public List<int> FolderIdsForSync { get; } = new List<int>();
    }
}
