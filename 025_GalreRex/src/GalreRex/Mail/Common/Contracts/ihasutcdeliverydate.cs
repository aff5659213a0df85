using System;

namespace GalreRex.Mail.Common.Contracts;

public interface IHasUtcDeliveryDate
{
	DateTime UtcDeliveryDate { get; }
}
