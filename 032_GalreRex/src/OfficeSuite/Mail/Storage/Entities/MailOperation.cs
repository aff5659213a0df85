/*
 * Describes a mail operation recorded for an account: which folder it targets, which messages, its
 * type, source and destination folders, and naming details such as the new and old name and the
 * old parent. Each property tracks whether its column was loaded and whether it changed, using
 * column flags from MailOperationColumn, so only modified columns need to be written and reads of
 * columns left out of a partial load can be checked.
 */
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Storage.Entities;

/// <summary>
/// Each property uses its MailOperationColumn value as a bit in modificationBits and in the
/// partial-read flags of DataItem.
/// </summary>
public class MailOperation : DataItem
{
    /// <summary>
    /// The target folder; unlike the other folder ids below, it is not nullable.
    /// </summary>
    private UInt64 folderId;
    /// <summary>
    /// All message ids of the operation are held in one string.
    /// </summary>
    private string messageIds;
    private OperationTypes operationType;
    private UInt64? sourceFolderId;
    private UInt64? destinationFolderId;
    private string name;
    private string oldName;
    private UInt64? oldParentId;

    /// <summary>
    /// Sets fields directly, so no modification bits are raised and no partial-read flags are
    /// cleared.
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

    /// <summary>
    /// All eight properties follow this pattern.
    /// </summary>
    public UInt64 FolderId
    {
        get
        {
            // VerifyPartialRead is given this column's bit before the value is returned.
            VerifyPartialRead((ulong)MailOperationColumn.FolderId);
            return folderId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.FolderId);
            // A write is recorded when the value differs or the column was never loaded. For
            // example, with 5 loaded, setting 5 changes nothing, while setting 6 marks the column
            // modified.
            if (value != folderId || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.FolderId;
                folderId = value;
                // Clearing the flag lets later reads of a column that was not loaded pass, since
                // it now holds a value set by code.
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.FolderId);
                }
            }
        }
    }

    public string MessageIds
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.MessageIds);
            return messageIds;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.MessageIds);
            // The string != operator compares content, so assigning an equal string from another
            // instance is not recorded as a change.
            if (value != messageIds || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.MessageIds;
                messageIds = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.MessageIds);
                }
            }
        }
    }

    public OperationTypes OperationType
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.OperationType);
            return operationType;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.OperationType);
            // Enum values compare by their underlying number.
            if (value != operationType || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.OperationType;
                operationType = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.OperationType);
                }
            }
        }
    }

    public UInt64? SourceFolderId
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.SourceFolderId);
            return sourceFolderId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.SourceFolderId);
            // For nullable ids, moving between null and a value counts as a change, and null to
            // null does not.
            if (value != sourceFolderId || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.SourceFolderId;
                sourceFolderId = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.SourceFolderId);
                }
            }
        }
    }

    public UInt64? DestinationFolderId
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.DestinationFolderId);
            return destinationFolderId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.DestinationFolderId);
            if (value != destinationFolderId || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.DestinationFolderId;
                destinationFolderId = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.DestinationFolderId);
                }
            }
        }
    }

    public string Name
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.Name);
            return name;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.Name);
            // A rename records the new name here, and OldName keeps the previous one.
            if (value != name || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.Name;
                name = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.Name);
                }
            }
        }
    }

    public string OldName
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.OldName);
            return oldName;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.OldName);
            if (value != oldName || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.OldName;
                oldName = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.OldName);
                }
            }
        }
    }

    public UInt64? OldParentId
    {
        get
        {
            VerifyPartialRead((ulong)MailOperationColumn.OldParentId);
            return oldParentId;
        }
        set
        {
            OnBeforeSetterInvoked();
            bool isLoaded = IsPropertyLoaded((ulong)MailOperationColumn.OldParentId);
            // A null old parent compares unequal to any set id, so clearing it marks the column
            // modified.
            if (value != oldParentId || !isLoaded)
            {
                modificationBits |= (ulong)MailOperationColumn.OldParentId;
                oldParentId = value;
                if (!isLoaded)
                {
                    ClearPartialReadFlag((ulong)MailOperationColumn.OldParentId);
                }
            }
        }
    }
}
