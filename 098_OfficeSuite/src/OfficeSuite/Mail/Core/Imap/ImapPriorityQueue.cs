/*
 * Holds pending command tasks in one list per ExecutionPriority, with a count per ImapCommandTypes
 * and a set of the types that have tasks pending. Enqueue appends a task, InsertFirst puts it at
 * the front, and PrependDeprioritized puts it at the front or second. Dequeue takes the first task
 * whose type is in the requested set, searching the priority lists in order. Dispose cancels every
 * queued task, and later calls that check the flag throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;

namespace OfficeSuite.Mail.Core.Imap;

internal class ImapPriorityQueue : IDisposable
{
	private int totalCount;

	private bool disposed;

	private readonly IImapCommandMetadata imapCommandMetadata;

	private Dictionary<ExecutionPriority, List<IBaseCommandTask<ICommand>>> queues = new Dictionary<ExecutionPriority, List<IBaseCommandTask<ICommand>>>();

	private Dictionary<ImapCommandTypes, int> counts = new Dictionary<ImapCommandTypes, int>();

    /// <summary>
    /// A type is in this set only while its count is above zero, so callers can pass it, or part of
    /// it, to Dequeue.
    /// </summary>
    public HashSet<ImapCommandTypes> CommandTypes { get; }= new HashSet<ImapCommandTypes>();

	public ImapPriorityQueue(IImapCommandMetadata imapCommandMetadata)
	{
		// Priorities are added in reverse declaration order; Dequeue walks the dictionary's
		// values, so this order decides which priority list is searched first.
		foreach (ExecutionPriority priority in Enum.GetValues(typeof(ExecutionPriority)).Cast<ExecutionPriority>().Reverse())
		{
			queues.Add(priority, new List<IBaseCommandTask<ICommand>>());
		}
		foreach (ImapCommandTypes commandType in Enum.GetValues(typeof(ImapCommandTypes)).Cast<ImapCommandTypes>().Reverse())
		{
			counts.Add(commandType, 0);
		}
		this.imapCommandMetadata = imapCommandMetadata;
	}

	public void Enqueue(IBaseCommandTask<ICommand> item)
	{
		CheckDisposed();
		if (item == null)
		{
			throw new ArgumentNullException("item");
		}
		AddCommandType(imapCommandMetadata.GetImapCommandType(item.Command));
		totalCount++;
		ExecutionPriority priority = GetPriority(item);
		queues[priority].Add(item);
	}

	/// <summary>
	/// Returns null and leaves every counter unchanged when no queued task has a type in types; an
	/// empty set always gives null.
	/// </summary>
	public IBaseCommandTask<ICommand> Dequeue(HashSet<ImapCommandTypes> types)
	{
		CheckDisposed();
		IBaseCommandTask<ICommand> result = null;
		foreach (List<IBaseCommandTask<ICommand>> queue in queues.Values)
		{
			foreach (IBaseCommandTask<ICommand> item in queue)
			{
				if (types.Contains(imapCommandMetadata.GetImapCommandType(item.Command)))
				{
					// Removing from the list being enumerated is safe only because the loop breaks
					// at once, before the enumerator advances again.
					queue.Remove(item);
					result = item;
					break;
				}
			}
			if (result != null)
			{
				break;
			}
		}
		if (result != null)
		{
			RemoveCommandType(imapCommandMetadata.GetImapCommandType(result.Command));
			totalCount--;
		}
		return result;
	}

	/// <summary>
	/// Unlike Count, this property does not check for disposal.
	/// </summary>
	public bool IsEmpty => totalCount <= 0;

	private void AddCommandType(ImapCommandTypes commandType)
	{
		counts[commandType]++;
		CommandTypes.Add(commandType);
	}

	private void RemoveCommandType(ImapCommandTypes commandType)
	{
		counts[commandType]--;
		if (counts[commandType] <= 0)
		{
			CommandTypes.Remove(commandType);
		}
	}

	/// <summary>
	/// The task goes into the list for its own priority. If that equals the given priority it is
	/// placed second, behind the current head, or first when the list is empty; otherwise it is
	/// placed first. For a list [A, B], the same priority gives [A, X, B] and a different one gives
	/// [X, A, B].
	/// </summary>
	public void PrependDeprioritized(IBaseCommandTask<ICommand> item, ExecutionPriority priority)
	{
		CheckDisposed();
		if (item == null)
		{
			throw new ArgumentNullException("item");
		}
		AddCommandType(imapCommandMetadata.GetImapCommandType(item.Command));
		totalCount++;
		ExecutionPriority itemPriority = GetPriority(item);
		List<IBaseCommandTask<ICommand>> queue = queues[itemPriority];
		int insertAt = ((itemPriority.CompareTo(priority) == 0) ? Math.Min(1, queue.Count) : 0);
		queue.Insert(insertAt, item);
	}

	internal int GetCount(ImapCommandTypes type)
	{
		CheckDisposed();
		return counts[type];
	}

	public int Count
	{
		get
		{
			CheckDisposed();
			return totalCount;
		}
	}

	/// <summary>
	/// Putting the task at index 0 makes it the next one Dequeue returns from its priority list,
	/// ahead of tasks queued earlier.
	/// </summary>
	public void InsertFirst(IBaseCommandTask<ICommand> item)
	{
		CheckDisposed();
		if (item == null)
		{
			throw new ArgumentNullException("item");
		}
		AddCommandType(imapCommandMetadata.GetImapCommandType(item.Command));
		totalCount++;
		ExecutionPriority priority = GetPriority(item);
		queues[priority].Insert(0, item);
	}

	protected ExecutionPriority GetPriority(IBaseCommandTask<ICommand> item)
	{
		return item.Priority;
	}

	private void CheckDisposed()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().ToString());
		}
	}

	/// <summary>
	/// Queued tasks are cancelled with a default token, but the lists and counters are left as they
	/// are; a second call does nothing.
	/// </summary>
	public void Dispose()
	{
		if (!disposed)
		{
			foreach (List<IBaseCommandTask<ICommand>> queue in queues.Values)
			{
				foreach (IBaseCommandTask<ICommand> item in queue)
				{
					item.TrySetCanceled(default);
				}
			}
			disposed = true;
		}
	}
}
