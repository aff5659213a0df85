using System;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// One lock held on a resource, as a lockdiscovery property reports it. A null Timeout means the
/// lock never expires (Infinite).
/// </summary>
public class ActiveLock(LockScope lockScope, ApplyTo.Lock applyTo, LockOwner owner, TimeSpan? timeout, string lockToken, string lockRoot)
{
	public LockScope LockScope { get; } = lockScope;

	/// <summary>
	/// Depth 0 locks the resource only; depth infinity reaches further.
	/// </summary>
	public ApplyTo.Lock ApplyTo { get; } = applyTo;

	public LockOwner Owner { get; } = owner;

	public TimeSpan? Timeout { get; } = timeout;

	public string LockToken { get; } = lockToken;

	public string LockRoot { get; } = lockRoot;
}

/// <summary>
/// The owner as the lock's creator wrote it: the href it gave, or else the owner element's text.
/// </summary>
public class StringLockOwner(string value) : LockOwner
{
	public override string Value { get; } = value;
}
