/*
 * Declares seven repositories, one for each mail-message index table. Each is built on
 * IndexEntityRepository, names its table, and stores the owning entity's id in a SummaryId column.
 * The subject, sender, To, Cc and Bcc repositories leave everything else to the base class. The
 * two part repositories also write a PartId, so they supply their own column map and value lookup,
 * and the keys of the two must agree.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;

namespace OfficeSuite.Mail.Storage.Repositories;

/// <summary>
/// Only the table name and the entity id column differ between this repository and the next four.
/// </summary>
internal class MailMessageSubjectIndexRepository : IndexEntityRepository<MailMessageSubjectIndex>
{
    public MailMessageSubjectIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessageSubjectIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";
}

internal class MailMessageSenderIndexRepository : IndexEntityRepository<MailMessageSenderIndex>
{
    public MailMessageSenderIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessageSenderIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";
}

internal class MailMessageToIndexRepository : IndexEntityRepository<MailMessageToIndex>
{
    public MailMessageToIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessageToIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";
}

internal class MailMessageCcIndexRepository : IndexEntityRepository<MailMessageCcIndex>
{
    public MailMessageCcIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessageCcIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";
}

internal class MailMessageBccIndexRepository : IndexEntityRepository<MailMessageBccIndex>
{
    public MailMessageBccIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessageBccIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";
}

/// <summary>
/// Rows here carry a PartId as well as the entity id and the content, so the base mapping is
/// replaced below.
/// </summary>
internal class MailMessagePartFileNameIndexRepository : IndexEntityRepository<MailMessagePartFileNameIndex>
{
    public MailMessagePartFileNameIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessagePartFileNameIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";

    /// <inheritdoc/>
    protected override Dictionary<string, string> CreateMap()
    {
        // Keys are the entity property names that GetValue switches on, and values are SQL column
        // names. EntityId resolves to SummaryId, so the entity id is stored in that column.
        return new Dictionary<string, string>
        {
            ["EntityId"] = this.EntityIdColumnName,
            ["PartId"] = "PartId",
            ["Content"] = "Content",
        };
    }

    /// <inheritdoc/>
    protected override object GetValue(MailMessagePartFileNameIndex item, string field)
    {
        // nameof gives "EntityId", "PartId" and "Content", which match the map keys. A null
        // Content is stored as SQL NULL, and any other key throws.
        return field switch
        {
            nameof(item.EntityId) => item.EntityId,
            nameof(item.PartId) => item.PartId,
            nameof(item.Content) => (object?)item.Content ?? DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported column '{field}'"),
        };
    }
}

/// <summary>
/// Same layout and mapping as the file-name repository, applied to the part content index table.
/// </summary>
internal class MailMessagePartContentIndexRepository : IndexEntityRepository<MailMessagePartContentIndex>
{
    public MailMessagePartContentIndexRepository(DataContext dataContext)
        : base(dataContext)
    {
    }

    protected override string TableName => "MailMessagePartContentIndex";

    /// <inheritdoc/>
    protected override string EntityIdColumnName => "SummaryId";

    /// <inheritdoc/>
    protected override Dictionary<string, string> CreateMap()
    {
        // Keep these keys identical to the cases in GetValue below. A mapped key with no case
        // there would throw when it is looked up.
        return new Dictionary<string, string>
        {
            ["EntityId"] = this.EntityIdColumnName,
            ["PartId"] = "PartId",
            ["Content"] = "Content",
        };
    }

    /// <inheritdoc/>
    protected override object GetValue(MailMessagePartContentIndex item, string field)
    {
        return field switch
        {
            nameof(item.EntityId) => item.EntityId,
            nameof(item.PartId) => item.PartId,
            nameof(item.Content) => (object?)item.Content ?? DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported column '{field}'"),
        };
    }
}
