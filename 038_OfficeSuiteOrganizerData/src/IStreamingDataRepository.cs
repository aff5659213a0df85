/*
 * A repository whose items carry blob content, reached as a stream. A row is selected by one
 * column and value, a zero-filled blob of a given length can be inserted or set in place, and each
 * stream is handed to a callback rather than returned.
 */
using System;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Data;

public interface IStreamingDataRepository<T, TColumn> : IUnobservableDataRepository<T, TColumn>, IDataRepository<T, TColumn>, IDataRepository<T>, IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider where T : DataItem where TColumn : Enum
{
	void UpdateZeroBlob(TColumn whereColumn, object whereValue, long? length);

	bool OpenReadOnlyStream(TColumn whereColumnm, object whereValue, Action<BlobStream> streamAction);

	bool OpenWriteableStream(TColumn whereColumn, object whereValue, Action<BlobStream> streamAction);

	void InsertZeroBlob(T item, long? contentLength);

	bool HasContent(TColumn whereColumn, object whereValue);
}
