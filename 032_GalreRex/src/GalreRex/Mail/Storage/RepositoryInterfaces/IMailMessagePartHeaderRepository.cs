/*
 * Extends the streaming repository for part headers with the same members as the part body
 * repository. These create or resize a blob by part id, delete by part id, open a stream inside a
 * callback, and copy within the same database or into an IAttachTarget.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IMailMessagePartHeaderRepository : IStreamingDataRepository<MailMessagePartHeader, MailMessagePartHeaderColumn>
{
    void InsertZeroBlob(ulong messagePartId, long? length);
    void UpdateZeroBlob(ulong messagePartId, long? length);

    void DeleteByPartId(ulong messagePartId);

    void OpenReadOnlyStream(object value, Action<BlobStream> streamAction);
    /// <summary>
    /// The stream is handed to the callback, so the caller works with it only inside that action.
    /// </summary>
    void OpenWriteableStream(object value, Action<BlobStream> streamAction);

    IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap);
    IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap) where TTarget : IAttachTarget;
}
