using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Storage.Entities;

/// <summary>
/// A pending mail operation row. Each property owns one bit of modificationBits (2, 4, 8 ... 256),
/// and the same value is used for the partial-read check, so a new property needs the next unused
/// power of two in all four places.
/// </summary>
public class MailOperation : DataItem
{
    private UInt64 folderId;
    private string messageIds;
    private OperationTypes operationType;
    private UInt64? sourceFolderId;
    private UInt64? destinationFolderId;
    private string name;
    private string oldName;
    private UInt64? oldParentId;

    /// <summary>
    /// Sets the fields directly without touching modificationBits, so a row built this way reports
    /// no changed properties.
    /// </summary>
    internal MailOperation(UInt64 folderId, string messageIds, OperationTypes operationType, UInt64? sourceFolderId, UInt64? destinationFolderId, string name, string oldName, UInt64? oldParentId)
    {
        this.folderId = folderId;
        this.messageIds = messageIds;
        this.operationType = operationType;
        this.sourceFolderId = sourceFolderId;
        this.destinationFolderId = destinationFolderId;
        this.name = name;
        this.oldName = oldName;
        this.oldParentId = oldParentId;
    }

    public MailOperation()
    {
    }

    public UInt64 FolderId
    {
        get
        {
            // Throws or loads if this column was left out of a partial read, so a caller never
            // sees a default that was not stored.
            VerifyPartialRead(2);
            return folderId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(2);
            // A property that was never loaded is marked modified even when the new value equals
            // the default field value, so the write is not skipped as a no-op.
            if (value != folderId || !isLoaded)
            {
                modificationBits |= 2;
                folderId = value;
                // Once assigned, the value is known, so a later get must not treat it as unread.
                if (!isLoaded)
                {
                    ClearPartialReadFlag(2);
                }
            }
        }
    }

    /// <summary>
    /// Holds several message ids in one string; the format is whatever the code that queues
    /// operations writes.
    /// </summary>
    public string MessageIds
    {
        get
        {
            VerifyPartialRead(4);
            return messageIds;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(4);
            if (value != messageIds || !isLoaded)
            {
                modificationBits |= 4;
                messageIds = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(4);
                }
            }
        }
    }

    public OperationTypes OperationType
    {
        get
        {
            VerifyPartialRead(8);
            return operationType;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(8);
            if (value != operationType || !isLoaded)
            {
                modificationBits |= 8;
                operationType = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(8);
                }
            }
        }
    }

    /// <summary>
    /// Null means the operation has no source folder.
    /// </summary>
    public UInt64? SourceFolderId
    {
        get
        {
            VerifyPartialRead(16);
            return sourceFolderId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(16);
            if (value != sourceFolderId || !isLoaded)
            {
                modificationBits |= 16;
                sourceFolderId = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(16);
                }
            }
        }
    }

    public UInt64? DestinationFolderId
    {
        get
        {
            VerifyPartialRead(32);
            return destinationFolderId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(32);
            if (value != destinationFolderId || !isLoaded)
            {
                modificationBits |= 32;
                destinationFolderId = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(32);
                }
            }
        }
    }

    public string Name
    {
        get
        {
            VerifyPartialRead(64);
            return name;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(64);
            if (value != name || !isLoaded)
            {
                modificationBits |= 64;
                name = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(64);
                }
            }
        }
    }

    /// <summary>
    /// Together with OldParentId this keeps the folder's previous state.
    /// </summary>
    public string OldName
    {
        get
        {
            VerifyPartialRead(128);
            return oldName;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(128);
            if (value != oldName || !isLoaded)
            {
                modificationBits |= 128;
                oldName = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(128);
                }
            }
        }
    }

    public UInt64? OldParentId
    {
        get
        {
            VerifyPartialRead(256);
            return oldParentId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded(256);
            if (value != oldParentId || !isLoaded)
            {
                modificationBits |= 256;
                oldParentId = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag(256);
                }
            }
        }
    }
}
