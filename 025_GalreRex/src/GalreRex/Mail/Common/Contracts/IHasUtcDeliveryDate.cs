/*
 * Exposes an item's delivery date as a read-only DateTime in UTC.
 */
using System;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasUtcDeliveryDate
{
	DateTime UtcDeliveryDate { get; }
}
