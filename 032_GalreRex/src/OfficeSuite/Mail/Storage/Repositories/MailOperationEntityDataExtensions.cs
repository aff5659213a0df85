/*
 * Applies one column and value pair to a MailOperation by switching on the column and casting
 * Value to the type of that property. Id can never be set this way, and a column without a case
 * throws NotImplementedException, so any new column needs a case here.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Mail.Storage.Enums;
namespace OfficeSuite.Mail.Storage.Repositories;

public static class MailOperationEntityDataExtensions
{
    public static void Set(this MailOperation item, in ColumnValue<MailOperationColumn> value)
    {
        switch (value.Column)
        {
            case MailOperationColumn.Id:
                throw new InvalidOperationException($"Setting {nameof(MailOperationColumn)}.{MailOperationColumn.Id} is forbidden.");

            case MailOperationColumn.FolderId:
                // Unboxing needs the exact type, so a boxed long or a null here throws instead of
                // converting.
                item.FolderId = (ulong)value.Value;
                return;

            case MailOperationColumn.MessageIds:
                item.MessageIds = (string)value.Value;
                return;

            case MailOperationColumn.OperationType:
                item.OperationType = (OperationTypes)value.Value;
                return;

            case MailOperationColumn.SourceFolderId:
                // Nullable casts accept null and leave SourceFolderId empty, as they do for
                // DestinationFolderId and OldParentId.
                item.SourceFolderId = (ulong?)value.Value;
                return;

            case MailOperationColumn.DestinationFolderId:
                item.DestinationFolderId = (ulong?)value.Value;
                return;

            case MailOperationColumn.Name:
                item.Name = (string)value.Value;
                return;

            case MailOperationColumn.OldName:
                item.OldName = (string)value.Value;
                return;

            case MailOperationColumn.OldParentId:
                item.OldParentId = (ulong?)value.Value;
                return;

            default:
                throw new NotImplementedException($"Unsupported type {nameof(MailOperationColumn)}.{value.Column}");
        }
    }
}
