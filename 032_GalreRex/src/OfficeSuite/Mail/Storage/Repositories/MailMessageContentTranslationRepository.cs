/*
 * Maps MailMessageContentTranslation2 entities to the MailMessageContentTranslation table through
 * the StreamingDataRepository base class, which is told that Content is its content column. It
 * adds no queries of its own. The overrides supply the column names, the reader ordinals, how a
 * row becomes an entity, the column values for writes and the set of modified columns. Ordinals 0
 * to 5 in ColumnToIndexMap must match the ones CreateItem reads, and CreateMap must name the same
 * six columns.
 */
using System.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;

namespace OfficeSuite.Mail.Storage.Repositories;

[AutoGenerateRepository("MailMessageContentTranslation")]
internal partial class MailMessageContentTranslationRepository : StreamingDataRepository<MailMessageContentTranslation2, MailMessageContentTranslationColumn>, IMailMessageContentTranslationRepository
{
    /// <summary>
    /// Cache behind ColumnToIndexMap. It is built on first read and reused after that.
    /// </summary>
    private Dictionary<MailMessageContentTranslationColumn, int>? columnToIndexMap;

    /// <summary>
    /// Read caching is fixed on here. No options parameter lets a caller change it.
    /// </summary>
    public MailMessageContentTranslationRepository(DataContext dataContext)
        : base(dataContext, DataRepositoryOptions.UseReadCache)
    {
    }

    /// <inheritdoc />
    protected override MailMessageContentTranslationColumn ContentColumn
        => MailMessageContentTranslationColumn.Content;

    /// <inheritdoc />
    protected override Dictionary<MailMessageContentTranslationColumn, int> ColumnToIndexMap
        => this.columnToIndexMap ??= new Dictionary<MailMessageContentTranslationColumn, int>()
        {
            [MailMessageContentTranslationColumn.Id] = 0,
            [MailMessageContentTranslationColumn.SummaryId] = 1,
            [MailMessageContentTranslationColumn.Language] = 2,
            [MailMessageContentTranslationColumn.IsActive] = 3,
            [MailMessageContentTranslationColumn.Subject] = 4,
            [MailMessageContentTranslationColumn.Content] = 5,
        };

    /// <inheritdoc />
    protected override ulong GetColumnValue(MailMessageContentTranslationColumn column) => (ulong)column;

    /// <inheritdoc />
    protected override MailMessageContentTranslationColumn GetColumnByValue(ulong column) => (MailMessageContentTranslationColumn)column;

    /// <inheritdoc />
    protected override string TableName => "MailMessageContentTranslation";

    /// <inheritdoc />
    protected override MailMessageContentTranslation2 CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // SummaryId is read as a signed 64-bit value and cast to ulong. Like IsActive, it has no
        // null check, so a NULL in either column fails here. Language, Subject and Content may be
        // NULL and then become null. Content comes from GetValue and is cast to byte[], so that
        // column must hold binary data.
        var result = new MailMessageContentTranslation2(
            summaryId: (ulong)dataReader.GetInt64(1),
            language: !dataReader.IsDBNull(2) ? dataReader.GetString(2) : null,
            isActive: dataReader.GetBoolean(3),
            subject: !dataReader.IsDBNull(4) ? dataReader.GetString(4) : null,
            content: !dataReader.IsDBNull(5) ? (byte[])dataReader.GetValue(5) : null);
        // Ordinal 0 is not read here. The id is passed in separately and set after construction.
        SetId(result, id);
        return result;
    }

    /// <inheritdoc />
    protected override Dictionary<MailMessageContentTranslationColumn, string> CreateMap()
        => new()
        {
            [MailMessageContentTranslationColumn.Id] = "Id",
            [MailMessageContentTranslationColumn.SummaryId] = "SummaryId",
            [MailMessageContentTranslationColumn.Language] = "Language",
            [MailMessageContentTranslationColumn.IsActive] = "IsActive",
            [MailMessageContentTranslationColumn.Subject] = "Subject",
            [MailMessageContentTranslationColumn.Content] = "Content",
        };

    /// <inheritdoc />
    protected override object? GetValue(MailMessageContentTranslation2 item, MailMessageContentTranslationColumn field)
    {
        // Null Language, Subject or Content become DBNull.Value so they are stored as SQL NULL.
        // SummaryId and IsActive are returned unchanged. Id has no arm and throws
        // NotImplementedException.
        return field switch
        {
            MailMessageContentTranslationColumn.SummaryId => item.SummaryId,
            MailMessageContentTranslationColumn.Language => (object?)item.Language ?? DBNull.Value,
            MailMessageContentTranslationColumn.IsActive => item.IsActive,
            MailMessageContentTranslationColumn.Subject => (object?)item.Subject ?? DBNull.Value,
            MailMessageContentTranslationColumn.Content => (object?)item.Content ?? DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported type MailMessageContentTranslationColumn.{field}")
        };
    }

    /// <inheritdoc />
    protected override void Set(MailMessageContentTranslation2 item, in ColumnValue<MailMessageContentTranslationColumn> value)
        => MailMessageContentTranslation2EntityDataExtensions.Set(item, in value);

    /// <inheritdoc />
    protected override void AddToModificationGroups(MailMessageContentTranslation2 item, ModificationGrouping<MailMessageContentTranslationColumn> modificationGrouping)
    {
        // Checks the five non-Id properties in column order and adds each flagged one under the
        // item's Id, so unchanged properties never enter the grouping.
        if (IsModified(item, ReferenceModified_SummaryId))
        {
            modificationGrouping.Add(item.Id, MailMessageContentTranslationColumn.SummaryId, item.SummaryId);
        }

        if (IsModified(item, ReferenceModified_Language))
        {
            modificationGrouping.Add(item.Id, MailMessageContentTranslationColumn.Language, item.Language);
        }

        if (IsModified(item, ReferenceModified_IsActive))
        {
            modificationGrouping.Add(item.Id, MailMessageContentTranslationColumn.IsActive, item.IsActive);
        }

        if (IsModified(item, ReferenceModified_Subject))
        {
            modificationGrouping.Add(item.Id, MailMessageContentTranslationColumn.Subject, item.Subject);
        }

        // Content, the streamed column, is grouped like any other column: as the whole byte array,
        // or as null.
        if (IsModified(item, ReferenceModified_Content))
        {
            modificationGrouping.Add(item.Id, MailMessageContentTranslationColumn.Content, item.Content);
        }
    }

    /// <inheritdoc />
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailMessageContentTranslationColumn[] columnsToRead)
        => dbDataReader;
}
