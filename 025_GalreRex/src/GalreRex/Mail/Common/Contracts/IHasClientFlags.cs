/*
 * Exposes an item's client-side ClientFlags bit set as a read-only property.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasClientFlags
{
	ClientFlags ClientFlags { get; }
}
