/*
 * Lets a repository be notified of the ids of newly added items.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

public interface IRepository
{
	void NotifyItemIdsAdded(IReadOnlyList<ulong> ids);
}
