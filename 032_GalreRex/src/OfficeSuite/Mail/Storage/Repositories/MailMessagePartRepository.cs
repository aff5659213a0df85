/*
 * Stores MIME parts of mail messages in the "MailMessagePart" table and maps each part's fourteen
 * columns between MailMessagePart objects and database rows. Reads and writes run through the base
 * repository's Read and Write wrappers, and prepared commands are built lazily the first time
 * their name is requested. The three transaction hooks raise AttachmentsCountChanged with affected
 * ids when the constructor flag allows it. ColumnToIndexMap, CreateMap, GetValue, CreateItem and
 * AddToModificationGroups each list the columns separately, so a column added to one must be added
 * to all of them.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;

namespace OfficeSuite.Mail.Storage.Repositories;

[AutoGenerateRepository("MailMessagePart")]
class MailMessagePartRepository : ObservableDataRepository<MailMessagePart, MailMessagePartColumn>, IMailMessagePartRepository
{
    /// <summary>
    /// Keys under which the prepared commands are cached. The calendar key also gets the mime-type
    /// count put in front of it.
    /// </summary>
    const string HasBodyPartCommandName = "HasBodyPart";
    const string CalendarPartsCommandName = "GetCalendarParts";

    /// <summary>
    /// Set once by the constructor. When false, none of the three transaction hooks raise
    /// AttachmentsCountChanged.
    /// </summary>
    readonly bool raiseAttachmentCountChangeEvent;

    /// <summary>
    /// Backing field for ColumnToIndexMap. It stays null until that property is first read.
    /// </summary>
    Dictionary<MailMessagePartColumn, int> columnToIndexMap;

    public event EventHandler<IEnumerable<ulong>> AttachmentsCountChanged;

    /// <summary>
    /// The options value is passed to the base class as a raw cast number. Only the event flag is
    /// kept here.
    /// </summary>
    public MailMessagePartRepository(DataContext dataContext, bool raiseAttachmentCountChangeEvent) : base(dataContext, (DataRepositoryOptions)6)
    {
        this.raiseAttachmentCountChangeEvent = raiseAttachmentCountChangeEvent;
    }

    protected override void OnAddedItemsInTransaction(IReadOnlyList<MailMessagePart> items)
    {
        // The base hook runs first, so the added rows are already handled by the repository before
        // subscribers hear about them.
        base.OnAddedItemsInTransaction(items);

        if (this.raiseAttachmentCountChangeEvent)
        {
            // Only parts flagged as attachments that belong to a summary are counted. The query is
            // lazy, so Any() and every subscriber that enumerates the event argument each
            // re-filter items.
            var allAddedAttachments = items.Where(item => item.Types.HasFlag(MailMessagePartTypes.Attachment) && item.SummaryId.HasValue);

            if (allAddedAttachments.Any())
            {
                // Grouping by SummaryId yields each owning summary once. For example, three new
                // attachments, two on summary 7 and one on summary 9, produce the sequence {7, 9}.
                this.AttachmentsCountChanged?.Invoke(this, allAddedAttachments.GroupBy(att => att.SummaryId.Value).Select(g => g.Key));
            }
        }
    }

    protected override void OnModifedItemsInTransaction(Dictionary<ulong, List<ColumnValue<MailMessagePartColumn>>> groupByItemId, Dictionary<MailMessagePartColumn, NullableDictionary<object, List<ulong>>> groupValuesByColumn, Dictionary<MailMessagePartColumn, List<ulong>> groupIdsByColumn, object context)
    {
        base.OnModifedItemsInTransaction(groupByItemId, groupValuesByColumn, groupIdsByColumn, context);

        if (this.raiseAttachmentCountChangeEvent)
        {
            var changedSummaryIds = new List<ulong>();

            // Only changes to SummaryId or Types are collected. For each of these columns, every
            // ulong list grouped under each distinct new value is added.
            if (groupValuesByColumn.TryGetValue(MailMessagePartColumn.SummaryId, out var ownerSummaryIds))
            {
                changedSummaryIds.AddRange(ownerSummaryIds.Values.SelectMany(s => s));
            }
            if (groupValuesByColumn.TryGetValue(MailMessagePartColumn.Types, out var types))
            {
                // Nothing removes duplicates, so an id listed under both columns is passed to
                // subscribers twice.
                changedSummaryIds.AddRange(types.Values.SelectMany(s => s));
            }

            if (changedSummaryIds.Any())
            {
                AttachmentsCountChanged?.Invoke(this, changedSummaryIds);
            }
        }
    }

    protected override void OnRemovedItemsInTransaction(IReadOnlyList<ulong> ids, object context)
    {
        if (this.raiseAttachmentCountChangeEvent)
        {
            // The removed ids are passed through unchanged and unfiltered. Removals of parts that
            // are not attachments therefore raise the event too.
            this.AttachmentsCountChanged?.Invoke(this, ids);
        }
    }

    void CreateHasPartCommand()
    {
        // The column names come from FieldsToColumnNameMap, so renaming a column in CreateMap
        // changes this SQL as well. The factory reports how many parameters it placed.
        var commandText = SqlStringFactory.CreateHasPart(this.TableName,
            this.FieldsToColumnNameMap[MailMessagePartColumn.Id],
            this.FieldsToColumnNameMap[MailMessagePartColumn.SummaryId],
            this.FieldsToColumnNameMap[MailMessagePartColumn.ContentMediaType],
            this.FieldsToColumnNameMap[MailMessagePartColumn.ContentMediaSubType],
            out int paramsCount);
        AddPreparedCommand(HasBodyPartCommandName, commandText, paramsCount);
    }

    public bool HasPart(ulong messageSummaryId, string mediaType, string mediaSubType)
    {
        // The command is built only on the first call; later calls reuse the cached prepared
        // command.
        return Read(executionContext =>
        {
            var dataCommand = GetOrAddPreparedCommand(executionContext, HasBodyPartCommandName, CreateHasPartCommand);
            // Parameters are bound by position, so the summary id, media type and subtype must
            // follow the order of the placeholders that CreateHasPartCommand generates.
            dataCommand.SetParameter(0, messageSummaryId);
            dataCommand.SetParameter(1, mediaType);
            dataCommand.SetParameter(2, mediaSubType);
            // The scalar is cast straight to long and any count above zero means at least one
            // matching part exists.
            return (long)executionContext.ExecuteScalar(dataCommand) > 0;
        });
    }

    public bool HasHtmlBodyPart(ulong messageSummaryId)
    {
        // Matches parts whose media type is "text" and subtype "html".
        return HasPart(messageSummaryId, "text", "html");
    }

    public bool HasTextPlainBodyPart(ulong messageId)
    {
        return HasPart(messageId, "text", "plain");
    }

    /// <summary>
    /// Builds a query for the parts of one summary whose type/subtype pair matches any entry in
    /// calendarMimeTypes. Placeholder numbering starts at 0 for the summary id and continues two
    /// per pair.
    /// </summary>
    void CreateGetCalendarPartsCommand(string commandName, string[][] calendarMimeTypes, out int paramsCount)
    {
        paramsCount = 0;

        var sb = new StringBuilder(200);
        sb.Append("SELECT");
        SqlStringFactory.AppendColumnNames(sb, this.SelectPreparedCommandColumns, true, true);
        SqlStringFactory.AppendFrom(sb);
        SqlStringFactory.AppendTableName(sb, this.TableName);
        SqlStringFactory.AppendWhere(sb);
        SqlStringFactory.AppendColumnName(sb, this.FieldsToColumnNameMap[MailMessagePartColumn.SummaryId], false, true);
        sb.Append("=").Append(DataCommand.GetParameterName(paramsCount++));
        SqlStringFactory.AppendAnd(sb);
        // The OR chain is wrapped in parentheses so that it binds as one condition after the AND
        // on SummaryId.
        sb.Append('(');
        foreach (string[] calendarMimeType in calendarMimeTypes)
        {
            sb.Append('(');
            SqlStringFactory.AppendColumnName(sb, this.FieldsToColumnNameMap[MailMessagePartColumn.ContentMediaType]);
            sb.Append("=");
            sb.Append(DataCommand.GetParameterName(paramsCount++));
            SqlStringFactory.AppendAnd(sb);
            SqlStringFactory.AppendColumnName(sb, this.FieldsToColumnNameMap[MailMessagePartColumn.ContentMediaSubType]);
            sb.Append("=");
            sb.Append(DataCommand.GetParameterName(paramsCount++));
            sb.Append(')');
            // The OR separator is skipped when the current entry is the same array object as the
            // last one. Equality here is by reference, not by content.
            if (calendarMimeType != calendarMimeTypes[calendarMimeTypes.Length - 1])
            {
                SqlStringFactory.AppendOr(sb);
            }
        }
        sb.Append(')');
        sb.Append(';');
        var commandText = sb.ToString();
        AddPreparedCommand(commandName, commandText, paramsCount);
    }

    /// <summary>
    /// For [["text","calendar"],["application","ics"]] the command is cached as "2GetCalendarParts"
    /// and produces WHERE SummaryId=p0 AND ((type=p1 AND subtype=p2) OR (type=p3 AND subtype=p4)).
    /// </summary>
    public IEnumerable<MailMessagePart> GetCalendarParts(ulong messageSummaryId, string[][] calendarMimeTypes)
    {
        // The cache key holds only the pair count. A later call with different strings but the
        // same count reuses the cached SQL, which works because the values are bound fresh on
        // every call.
        var dynamicGetCalendarPartsCommandName = calendarMimeTypes.Length.ToString() + CalendarPartsCommandName;
        return Read(executionContext =>
        {
            var dataCommand = GetOrAddPreparedCommand(executionContext, dynamicGetCalendarPartsCommandName, () =>
            {
                CreateGetCalendarPartsCommand(dynamicGetCalendarPartsCommandName, calendarMimeTypes, out int paramsCount);
            });
            // There is one slot for the summary id plus two per pair. With two pairs, the loop
            // runs for i = 1 and i = 3 and fills slots 1 to 4.
            object[] parametersValues = new object[calendarMimeTypes.Length * 2 + 1];
            parametersValues[0] = messageSummaryId;
            int insertIndx = 0;
            for (int i = 1; i < parametersValues.Length - 1; i += 2)
            {
                // Element 0 of each pair fills the media type placeholder and element 1 fills the
                // subtype.
                parametersValues[i] = calendarMimeTypes[insertIndx][0];
                parametersValues[i + 1] = calendarMimeTypes[insertIndx][1];
                insertIndx++;
            }
            return ExecuteReadCommand(dataCommand, executionContext, parametersValues, null);
        });
    }

    public IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> mailMessageSummaryIds, ulong newSummaryId)
    {
        // Every copied row keeps its other column values but has SummaryId replaced with
        // newSummaryId.
        var columnValueOverrides = new Dictionary<MailMessagePartColumn, object> { { MailMessagePartColumn.SummaryId, newSummaryId } };

        // Runs inside Write and passes the Id column and the source summary ids to InsertSelect,
        // returning its list of ulong ids.
        return Write(executionContext => InsertSelect<ulong>(executionContext, MailMessagePartColumn.Id, mailMessageSummaryIds, columnValueOverrides));
    }

    public IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> mailMessageSummaryIds, ulong newSummaryId) where TTarget : IAttachTarget
    {
        var columnValueOverrides = new Dictionary<MailMessagePartColumn, object> { { MailMessagePartColumn.SummaryId, newSummaryId } };

        // Unlike the overload above, this calls InsertSelect for the attached target directly
        // without a Write wrapper.
        return InsertSelect<TTarget, ulong>(attachedDatabase, MailMessagePartColumn.Id, mailMessageSummaryIds, columnValueOverrides);
    }    

    /// <summary>
    /// These indexes are the reader ordinals that CreateItem reads. Id sits at 0 and is handed to
    /// CreateItem separately.
    /// </summary>
    protected override Dictionary<MailMessagePartColumn, int> ColumnToIndexMap => columnToIndexMap ??= new Dictionary<MailMessagePartColumn, int>
    {
        [MailMessagePartColumn.Id] = 0,
        [MailMessagePartColumn.PartName] = 1,
        [MailMessagePartColumn.ContentDisposition] = 2,
        [MailMessagePartColumn.FileName] = 3,
        [MailMessagePartColumn.ContentMd5] = 4,
        [MailMessagePartColumn.ContentTransferEncoding] = 5,
        [MailMessagePartColumn.ContentCharset] = 6,
        [MailMessagePartColumn.ContentMediaType] = 7,
        [MailMessagePartColumn.ContentMediaSubType] = 8,
        [MailMessagePartColumn.ContentId] = 9,
        [MailMessagePartColumn.ContentLength] = 10,
        [MailMessagePartColumn.Types] = 11,
        [MailMessagePartColumn.ContentLocation] = 12,
        [MailMessagePartColumn.SummaryId] = 13
    };

    /// <summary>
    /// The column enum's numeric value is the column key. IsModified calls in
    /// AddToModificationGroups use the same cast.
    /// </summary>
    protected override ulong GetColumnValue(MailMessagePartColumn column) => (ulong)column;

    protected override MailMessagePartColumn GetColumnByValue(ulong column) => (MailMessagePartColumn)column;

    protected override string TableName => "MailMessagePart";

    protected override MailMessagePart CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // Each nullable column is checked with IsDBNull before it is read, so SQL NULL becomes a
        // C# null.
        string partName = dataReader.IsDBNull(1) ? null : dataReader.GetString(1);
        string contentDisposition = dataReader.IsDBNull(2) ? null : dataReader.GetString(2);
        string fileName = dataReader.IsDBNull(3) ? null : dataReader.GetString(3);
        string contentMd5 = dataReader.IsDBNull(4) ? null : dataReader.GetString(4);
        string contentTransferEncoding = dataReader.IsDBNull(5) ? null : dataReader.GetString(5);
        string contentCharset = dataReader.IsDBNull(6) ? null : dataReader.GetString(6);
        string contentMediaType = dataReader.IsDBNull(7) ? null : dataReader.GetString(7);
        string contentMediaSubType = dataReader.IsDBNull(8) ? null : dataReader.GetString(8);
        string contentId = dataReader.IsDBNull(9) ? null : dataReader.GetString(9);
        long? contentLength = dataReader.IsDBNull(10) ? (long?)null : dataReader.GetInt64(10);
        // Types, at ordinal 11, is the only column read here without an IsDBNull check.
        var types = (MailMessagePartTypes)dataReader.GetInt32(11);
        string contentLocation = dataReader.IsDBNull(12) ? null : dataReader.GetString(12);
        ulong? summaryId = dataReader.IsDBNull(13) ? (ulong?)null : (ulong?)dataReader.GetInt64(13);


        var mailMessagePart = new MailMessagePart(partName, contentDisposition, fileName, contentMd5,
                contentTransferEncoding, contentCharset, contentMediaType, contentMediaSubType, contentId,
                contentLength, types, contentLocation, summaryId);
        // The id does not go through the constructor and is assigned separately afterwards.
        SetId(mailMessagePart, id); 
        return mailMessagePart;
    }

    protected override Dictionary<MailMessagePartColumn, string> CreateMap() => new()
    {
        [MailMessagePartColumn.Id] = "Id",
        [MailMessagePartColumn.PartName] = "PartName",
        [MailMessagePartColumn.ContentDisposition] = "ContentDisposition",
        [MailMessagePartColumn.FileName] = "FileName",
        [MailMessagePartColumn.ContentMd5] = "ContentMd5",
        [MailMessagePartColumn.ContentTransferEncoding] = "ContentTransferEncoding",
        [MailMessagePartColumn.ContentCharset] = "ContentCharset",
        [MailMessagePartColumn.ContentMediaType] = "ContentMediaType",
        [MailMessagePartColumn.ContentMediaSubType] = "ContentMediaSubType",
        [MailMessagePartColumn.ContentId] = "ContentId",
        [MailMessagePartColumn.ContentLength] = "ContentLength",
        [MailMessagePartColumn.Types] = "Types",
        [MailMessagePartColumn.ContentLocation] = "ContentLocation",
        [MailMessagePartColumn.SummaryId] = "SummaryId"
    };

    protected override object GetValue(MailMessagePart item, MailMessagePartColumn field)
    {
        // C# nulls become DBNull.Value so that parameters can carry SQL NULL. Id has no case, so
        // asking for it throws NotImplementedException.
        return field switch
        {
            MailMessagePartColumn.PartName => item.PartName ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentDisposition => item.ContentDisposition ?? (object)DBNull.Value,
            MailMessagePartColumn.FileName => item.FileName ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentMd5 => item.ContentMd5 ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentTransferEncoding => item.ContentTransferEncoding ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentCharset => item.ContentCharset ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentMediaType => item.ContentMediaType ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentMediaSubType => item.ContentMediaSubType ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentId => item.ContentId ?? (object)DBNull.Value,
            MailMessagePartColumn.ContentLength => item.ContentLength ?? (object)DBNull.Value,
            MailMessagePartColumn.Types => item.Types,
            MailMessagePartColumn.ContentLocation => item.ContentLocation ?? (object)DBNull.Value,
            MailMessagePartColumn.SummaryId => item.SummaryId ?? (object)DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported type MailMessagePartColumn.{field}")
        };
    }

    protected override void Set(MailMessagePart item, in ColumnValue<MailMessagePartColumn> value) => item.Set(in value);

    /// <summary>
    /// Each column reported as modified adds an entry holding the item's id, that column and the
    /// item's current value. Id is never checked here.
    /// </summary>
    protected override void AddToModificationGroups(MailMessagePart item, ModificationGrouping<MailMessagePartColumn> modificationGrouping)
    {
        if (IsModified(item, (ulong)MailMessagePartColumn.PartName))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.PartName, item.PartName);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentDisposition))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentDisposition, item.ContentDisposition);
        if (IsModified(item, (ulong)MailMessagePartColumn.FileName))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.FileName, item.FileName);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentMd5))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentMd5, item.ContentMd5);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentTransferEncoding))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentTransferEncoding, item.ContentTransferEncoding);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentCharset))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentCharset, item.ContentCharset);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentMediaType))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentMediaType, item.ContentMediaType);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentMediaSubType))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentMediaSubType, item.ContentMediaSubType);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentId))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentId, item.ContentId);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentLength))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentLength, item.ContentLength);
        if (IsModified(item, (ulong)MailMessagePartColumn.Types))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.Types, item.Types);
        if (IsModified(item, (ulong)MailMessagePartColumn.ContentLocation))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.ContentLocation, item.ContentLocation);
        if (IsModified(item, (ulong)MailMessagePartColumn.SummaryId))
            modificationGrouping.Add(item.Id, MailMessagePartColumn.SummaryId, item.SummaryId);
    }

    /// <summary>
    /// The incoming reader is returned as-is; columnsToRead is not used.
    /// </summary>
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params MailMessagePartColumn[] columnsToRead) => dbDataReader;
}
