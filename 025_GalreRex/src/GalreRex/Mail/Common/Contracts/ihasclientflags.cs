using GalreRex.Mail.Common.Enums;

namespace GalreRex.Mail.Common.Contracts;

public interface IHasClientFlags
{
	ClientFlags ClientFlags { get; }
}
