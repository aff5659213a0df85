/*
 * Exposes an item's delivery date as a read-only local DateTime value.
 */
using System;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IHasLocalDeliveryDate
{
	DateTime LocalDeliveryDate { get; }
}
