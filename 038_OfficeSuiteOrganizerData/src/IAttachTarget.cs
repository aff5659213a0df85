/*
 * A repository that a source can be attached to, which can also begin transactions and hand out
 * ids.
 */
namespace OfficeSuite.Organizer.Data;

public interface IAttachTarget : IRepository, IDataSource, INextUniqueIdProvider
{
	Transaction BeginTransaction();
}
