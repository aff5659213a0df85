using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Configuration;
using OfficeSuite.Organizer.Core.Services;

namespace OfficeSuite.Mail.Core.Services;

/// <summary>
/// Keeps a message's metadata in the account store's MailMessageSummaryMetadata table, one row per
/// summary id and key.
/// </summary>
internal class MailMessageSummaryMetadataService : EntityMetadataServiceBase<MailMessageSummaryMetadata>, IMailMessageSummaryMetadataService
{
    private readonly IMailAccountDbContext mailAccountDbContext;

    public MailMessageSummaryMetadataService(ILogger logger, IMailAccountDbContext mailAccountDbContext) : base(logger)
    {
        this.mailAccountDbContext = mailAccountDbContext;
    }

    protected override T ReadValueFromStorage<T>(ulong entityId, DbEntityMetadataDefinition<MailMessageSummaryMetadata, T> definition)
    {
        return ReadValue(definition, () => Find(entityId, definition.Name));
    }

    protected override void SaveValueToStorage<T>(ulong entityId, DbEntityMetadataDefinition<MailMessageSummaryMetadata, T> definition, T value)
    {
        var metadata = Find(entityId, definition.Name);

        if (metadata == null)
        {
            mailAccountDbContext.MailMessageSummaryMetadatas.Insert(new MailMessageSummaryMetadata(definition.Name, ValueToString(value), entityId));
        }
        else
        {
            metadata.Value = ValueToString(value);
            mailAccountDbContext.MailMessageSummaryMetadatas.Update(metadata);
        }
    }

    private MailMessageSummaryMetadata Find(ulong entityId, string key)
    {
        return mailAccountDbContext.MailMessageSummaryMetadatas
            .Find(MailMessageSummaryMetadataColumn.EntityId, entityId, LogicalOperator.And, MailMessageSummaryMetadataColumn.Key, key)
            .FirstOrDefault();
    }
}
