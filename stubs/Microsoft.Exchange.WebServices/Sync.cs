// Stand-in for the Exchange Web Services client: the folder synchronisation (the changes of a folder's items since a
// sync state) and the batched property loads that the suite's folder-content synchronizers call. No server is reached:
// every request fails as an unreachable server does.
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum SyncFolderItemsScope
    {
        NormalItems,
    }

    /// <summary>One change of a folder's item: a delete or a read-flag change carries only the item's id.</summary>
    public class ItemChange
    {
        public ChangeType ChangeType { get; set; }
        public Item Item { get; set; }
        public ItemId ItemId { get; set; }
        public bool IsRead { get; set; }
    }

    /// <summary>One page of changes, with the state that the next request starts from.</summary>
    public sealed class ChangeCollection<TChange> : List<TChange>
    {
        public string SyncState { get; set; }
        public bool MoreChangesAvailable { get; set; }
    }

    /// <summary>A property that the item was read without.</summary>
    public class ServiceObjectPropertyException : System.Exception
    {
        public ServiceObjectPropertyException(string message, string name) : base(message)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public partial class ExchangeService
    {
        public ChangeCollection<ItemChange> SyncFolderItems(FolderId syncFolderId, PropertySet propertySet, IEnumerable<ItemId> ignoredItemIds, int maxChangesReturned, SyncFolderItemsScope syncScope, string syncState, CancellationToken token)
        {
            throw Unreachable();
        }

        public ServiceResponseCollection<ServiceResponse> LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet, CancellationToken token)
        {
            throw Unreachable();
        }
    }
}
