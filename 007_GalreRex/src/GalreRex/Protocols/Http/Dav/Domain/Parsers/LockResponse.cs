/*
 * Response to a LOCK request, carrying its active locks. All overloads end in the four-argument
 * constructor, with a null description or an empty list filling whatever was omitted.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public class LockResponse : CalDavResponse
{
	public IReadOnlyCollection<ActiveLock> ActiveLocks { get; }

	public LockResponse(int statusCode) : this(statusCode, null, new List<ActiveLock>())
	{
	}

	public LockResponse(int statusCode, IEnumerable<ActiveLock> activeLocks) : this(statusCode, null, activeLocks)
	{
	}

	public LockResponse(int statusCode, string description) : this(statusCode, description, new List<ActiveLock>())
	{
	}

	public LockResponse(int statusCode, string description, IEnumerable<ActiveLock> activeLocks) : base(statusCode, description)
	{
		// ToList copies the locks, so ActiveLocks is never null, and a null argument throws
		// ArgumentNullException.
		ActiveLocks = activeLocks.ToList();
	}

	public override string ToString()
	{
		return $"LOCK response - StatusCode: {StatusCode}, Description: {Description}";
	}
}
