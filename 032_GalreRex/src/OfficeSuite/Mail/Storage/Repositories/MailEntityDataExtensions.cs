using System;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Repositories;

/// <summary>
/// Copy one column value onto an entity of the mail store, as MailOperationEntityDataExtensions does for operations.
/// The key is fixed once the row exists; MailMessagePart.Types is worked out from the content headers, so it is not set.
/// </summary>
public static class MailMessagePartEntityDataExtensions
{
    public static void Set(this MailMessagePart item, in ColumnValue<MailMessagePartColumn> value)
    {
        object v = value.Value is DBNull ? null : value.Value;
        switch (value.Column)
        {
            case MailMessagePartColumn.PartName: item.PartName = (string)v; return;
            case MailMessagePartColumn.ContentDisposition: item.ContentDisposition = (string)v; return;
            case MailMessagePartColumn.FileName: item.FileName = (string)v; return;
            case MailMessagePartColumn.ContentMd5: item.ContentMd5 = (string)v; return;
            case MailMessagePartColumn.ContentTransferEncoding: item.ContentTransferEncoding = (string)v; return;
            case MailMessagePartColumn.ContentCharset: item.ContentCharset = (string)v; return;
            case MailMessagePartColumn.ContentMediaType: item.ContentMediaType = (string)v; return;
            case MailMessagePartColumn.ContentMediaSubType: item.ContentMediaSubType = (string)v; return;
            case MailMessagePartColumn.ContentId: item.ContentId = (string)v; return;
            case MailMessagePartColumn.ContentLength: item.ContentLength = (long?)v; return;
            case MailMessagePartColumn.Types: return;
            case MailMessagePartColumn.ContentLocation: item.ContentLocation = (string)v; return;
            case MailMessagePartColumn.SummaryId: item.SummaryId = (ulong?)v; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailMessagePartColumn)}.{value.Column} is forbidden.");
        }
    }
}

public static class MailMessagePartBodyEntityDataExtensions
{
    public static void Set(this MailMessagePartBody item, in ColumnValue<MailMessagePartBodyColumn> value)
    {
        switch (value.Column)
        {
            case MailMessagePartBodyColumn.PartId: item.PartId = (ulong)value.Value; return;
            case MailMessagePartBodyColumn.Content: item.Content = value.Value as byte[]; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailMessagePartBodyColumn)}.{value.Column} is forbidden.");
        }
    }
}

public static class MailMessagePartHeaderEntityDataExtensions
{
    public static void Set(this MailMessagePartHeader item, in ColumnValue<MailMessagePartHeaderColumn> value)
    {
        switch (value.Column)
        {
            case MailMessagePartHeaderColumn.PartId: item.PartId = (ulong)value.Value; return;
            case MailMessagePartHeaderColumn.Content: item.Content = value.Value as byte[]; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailMessagePartHeaderColumn)}.{value.Column} is forbidden.");
        }
    }
}

public static class MailMessageSummaryAddressEntityDataExtensions
{
    public static void Set(this MailMessageSummaryAddress item, in ColumnValue<MailMessageSummaryAddressColumn> value)
    {
        switch (value.Column)
        {
            case MailMessageSummaryAddressColumn.Type: item.Type = (MailMessageSummaryAddressTypes)value.Value; return;
            case MailMessageSummaryAddressColumn.Address: item.Address = value.Value as string; return;
            case MailMessageSummaryAddressColumn.Name: item.Name = value.Value as string; return;
            case MailMessageSummaryAddressColumn.SummaryId: item.SummaryId = (ulong)value.Value; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailMessageSummaryAddressColumn)}.{value.Column} is forbidden.");
        }
    }
}

public static class MailMessageSummaryMetadataEntityDataExtensions
{
    public static void Set(this MailMessageSummaryMetadata item, in ColumnValue<MailMessageSummaryMetadataColumn> value)
    {
        switch (value.Column)
        {
            case MailMessageSummaryMetadataColumn.Key: item.Key = value.Value as string; return;
            case MailMessageSummaryMetadataColumn.Value: item.Value = value.Value as string; return;
            case MailMessageSummaryMetadataColumn.EntityId: item.EntityId = (ulong)value.Value; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailMessageSummaryMetadataColumn)}.{value.Column} is forbidden.");
        }
    }
}

public static class MailAddressEntityDataExtensions
{
    public static void Set(this MailAddress item, in ColumnValue<MailAddressColumn> value)
    {
        switch (value.Column)
        {
            case MailAddressColumn.Address: item.Address = value.Value as string; return;
            case MailAddressColumn.Name: item.Name = value.Value as string; return;
            case MailAddressColumn.IsDeleted: item.IsDeleted = (bool)value.Value; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailAddressColumn)}.{value.Column} is forbidden.");
        }
    }
}

public static class MailMessageContentTranslation2EntityDataExtensions
{
    public static void Set(this MailMessageContentTranslation2 item, in ColumnValue<MailMessageContentTranslationColumn> value)
    {
        switch (value.Column)
        {
            case MailMessageContentTranslationColumn.SummaryId: item.SummaryId = (ulong)value.Value; return;
            case MailMessageContentTranslationColumn.Language: item.Language = value.Value as string; return;
            case MailMessageContentTranslationColumn.IsActive: item.IsActive = (bool)value.Value; return;
            case MailMessageContentTranslationColumn.Subject: item.Subject = value.Value as string; return;
            case MailMessageContentTranslationColumn.Content: item.Content = value.Value as byte[]; return;
            default: throw new InvalidOperationException($"Setting {nameof(MailMessageContentTranslationColumn)}.{value.Column} is forbidden.");
        }
    }
}

/// <summary>
/// The modification bits that the generated half of the repository names: each is its column's value.
/// </summary>
partial class MailAddressRepository
{
    private const ulong ReferenceModified_Address = (ulong)MailAddressColumn.Address;
    private const ulong ReferenceModified_Name = (ulong)MailAddressColumn.Name;
    private const ulong ReferenceModified_IsDeleted = (ulong)MailAddressColumn.IsDeleted;
}

partial class MailMessageContentTranslationRepository
{
    private const ulong ReferenceModified_SummaryId = (ulong)MailMessageContentTranslationColumn.SummaryId;
    private const ulong ReferenceModified_Language = (ulong)MailMessageContentTranslationColumn.Language;
    private const ulong ReferenceModified_IsActive = (ulong)MailMessageContentTranslationColumn.IsActive;
    private const ulong ReferenceModified_Subject = (ulong)MailMessageContentTranslationColumn.Subject;
    private const ulong ReferenceModified_Content = (ulong)MailMessageContentTranslationColumn.Content;
}
