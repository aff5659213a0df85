/*
 * Extends the streaming repository for part bodies. It can create or resize a blob for a part id
 * with an optional length, delete by part id, open a body as a read-only or writable BlobStream
 * inside a callback, and copy bodies.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IMailMessagePartBodyRepository : IStreamingDataRepository<MailMessagePartBody, MailMessagePartBodyColumn>
{
    void InsertZeroBlob(ulong messagePartId, long? length);

    void UpdateZeroBlob(ulong messagePartId, long? length);

    void DeleteByPartId(ulong messagePartId);

    void OpenReadOnlyStream(object value, Action<BlobStream> streamAction);

    void OpenWriteableStream(object value, Action<BlobStream> streamAction);

    /// <summary>
    /// Returns a list of ulong ids and takes a map from ulong to ulong alongside the part ids being
    /// copied. The generic overload takes an IAttachTarget as the place the copy goes.
    /// </summary>
    IReadOnlyList<ulong> Copy(IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap);

    IReadOnlyList<ulong> Copy<TTarget>(TTarget attachedDatabase, IReadOnlyList<ulong> partIds, IReadOnlyDictionary<ulong, ulong> newPartIdsMap) where TTarget : IAttachTarget;
}
