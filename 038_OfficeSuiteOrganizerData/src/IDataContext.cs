/*
 * A data source that can begin transactions and attach other sources, and that raises
 * WriteLockReleased when its write lock is let go.
 */
using System;

namespace OfficeSuite.Organizer.Data;

public interface IDataContext : IDataSource, IAttachSource, IDisposable
{
	Transaction BeginTransaction();

	event EventHandler<bool> WriteLockReleased;
}
