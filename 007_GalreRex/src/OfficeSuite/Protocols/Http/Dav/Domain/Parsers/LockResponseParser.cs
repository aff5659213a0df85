using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Extensions;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// Reads the activelock elements of a LOCK reply, or of a lockdiscovery property in a multistatus.
/// </summary>
internal class LockResponseParser : IResponseParser<LockResponse>
{
	private const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

	public LockResponse Parse(string response, int statusCode, string description)
	{
		var root = XDocumentExt.TryParse(response)?.Root;
		return new LockResponse(statusCode, description, root == null ? new List<ActiveLock>() : ParseActiveLocks(root));
	}

	public List<ActiveLock> ParseActiveLocks(XElement element)
	{
		return element.DescendantsAndSelf()
			.Where(e => string.Equals(e.Name.LocalName, "activelock", Comparison))
			.Select(ParseActiveLock)
			.ToList();
	}

	private static ActiveLock ParseActiveLock(XElement activeLock)
	{
		var scope = activeLock.LocalNameElement("lockscope", Comparison).LocalNameElement("shared", Comparison) != null
			? LockScope.Shared
			: LockScope.Exclusive;
		var depth = activeLock.LocalNameElement("depth", Comparison).GetValueOrNull()?.Trim() == "0"
			? ApplyTo.Lock.ResourceOnly
			: ApplyTo.Lock.ResourceAndAncestors;

		var xowner = activeLock.LocalNameElement("owner", Comparison);
		var owner = xowner == null ? null : new StringLockOwner((Href(xowner) ?? xowner.Value).Trim());

		// "Second-3600" gives an hour; "Infinite" and a missing timeout give null.
		TimeSpan? timeout = null;
		var xtimeout = activeLock.LocalNameElement("timeout", Comparison).GetValueOrNull()?.Trim();
		if (xtimeout != null && xtimeout.StartsWith("Second-", Comparison) && int.TryParse(xtimeout.Substring(7), out var seconds))
		{
			timeout = TimeSpan.FromSeconds(seconds);
		}

		return new ActiveLock(scope, depth, owner, timeout,
			Href(activeLock.LocalNameElement("locktoken", Comparison)),
			Href(activeLock.LocalNameElement("lockroot", Comparison)));
	}

	private static string Href(XElement element) => element.LocalNameElement("href", Comparison).GetValueOrNull()?.Trim();
}
