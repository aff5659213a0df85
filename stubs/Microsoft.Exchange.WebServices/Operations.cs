// Stand-in for the Exchange Web Services client: the folder and item operations (bind, save, move, copy, update, delete)
// that the suite's Exchange mail handlers call. No server is reached: every request fails as an unreachable server does.
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class PropertySet
    {
        public static implicit operator PropertySet(BasePropertySet basePropertySet)
        {
            return new PropertySet(basePropertySet);
        }
    }

    public abstract partial class ServiceObject
    {
        /// <summary>True once a value was set on the object.</summary>
        public bool IsDirty { get; private set; }
    }

    public partial class ServiceResponse
    {
        public ServiceResult Result { get; set; }
        public ServiceError ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>A request that the client refused before sending it.</summary>
    public class ServiceLocalException : System.Exception
    {
        public ServiceLocalException(string message) : base(message)
        {
        }
    }

    public class ConversationId : ServiceId
    {
        public ConversationId(string uniqueId) : base(uniqueId)
        {
        }
    }

    public partial class Item
    {
        public ConversationId ConversationId { get => Get<ConversationId>(); set => Set(value); }
    }

    public sealed class MoveCopyItemResponse : ServiceResponse
    {
        public Item Item { get; set; }
    }

    public sealed class GetItemResponse : ServiceResponse
    {
        public Item Item { get; set; }
    }

    public sealed class ServiceResponseCollection<TResponse> : List<TResponse> where TResponse : ServiceResponse
    {
    }

    public partial class ExchangeService
    {
        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter searchFilter, FolderView view, CancellationToken token)
        {
            throw Unreachable();
        }

        public ServiceResponseCollection<MoveCopyItemResponse> CopyItems(IEnumerable<ItemId> itemIds, FolderId destinationFolderId, CancellationToken token)
        {
            throw Unreachable();
        }

        public ServiceResponseCollection<MoveCopyItemResponse> MoveItems(IEnumerable<ItemId> itemIds, FolderId destinationFolderId, CancellationToken token)
        {
            throw Unreachable();
        }

        public ServiceResponseCollection<GetItemResponse> BindToItems(IEnumerable<ItemId> itemIds, PropertySet propertySet, CancellationToken token)
        {
            throw Unreachable();
        }

        public ServiceResponseCollection<ServiceResponse> DeleteItems(IEnumerable<ItemId> itemIds, DeleteMode deleteMode, SendCancellationsMode? sendCancellationsMode, AffectedTaskOccurrence? affectedTaskOccurrences, CancellationToken cancellationToken)
        {
            throw Unreachable();
        }

        public ServiceResponseCollection<ServiceResponse> UpdateItems(IEnumerable<Item> items, FolderId savedItemsDestinationFolderId, ConflictResolutionMode conflictResolution, MessageDisposition? messageDisposition, SendInvitationsOrCancellationsMode? sendInvitationsOrCancellationsMode, CancellationToken token)
        {
            throw Unreachable();
        }
    }

    public partial class Folder
    {
        public string FolderClass { get => Get<string>(); set => Set(value); }

        public static Folder Bind(ExchangeService service, FolderId id, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Save(FolderId parentFolderId, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public Folder Move(FolderId destinationFolderId, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public enum SendCancellationsMode
    {
        SendToNone,
        SendOnlyToAll,
        SendToAllAndSaveCopy,
    }
}

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class EmailMessage
    {
        public bool IsRead { get => Get<bool>(); set => Set(value); }
        public Flag Flag { get => Get<Flag>(); set => Set(value); }
    }

    /// <summary>The follow-up flag of an item.</summary>
    public class Flag
    {
        public ItemFlagStatus FlagStatus { get; set; }
    }
}
