using System;

namespace GalreRex.Mail.Common.Contracts;

public interface IHasLocalDeliveryDate
{
	DateTime LocalDeliveryDate { get; }
}
