// Stand-in for the Exchange Web Services client: the folder-tree synchronisation and the folder properties that the suite's
// folder-hierarchy synchronizers read. No server is reached: every request fails as an unreachable server does.
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>One change of the folder tree, with the folder as the server gave it.</summary>
    public class FolderChange
    {
        public ChangeType ChangeType { get; set; }
        public Folder Folder { get; set; }
    }

    public partial class Folder
    {
        public FolderId ParentFolderId { get => Get<FolderId>(); set => Set(value); }
        public WellKnownFolderName? WellKnownFolderName { get => Get<WellKnownFolderName?>(); set => Set(value); }
        public string WellKnownFolderNameAsString => WellKnownFolderName?.ToString();
    }

    public partial class ExchangeService
    {
        public ChangeCollection<FolderChange> SyncFolderHierarchy(FolderId syncFolderId, PropertySet propertySet, string syncState, CancellationToken cancellationToken)
        {
            throw Unreachable();
        }
    }
}
