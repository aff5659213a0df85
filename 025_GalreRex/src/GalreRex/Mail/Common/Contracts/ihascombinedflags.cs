using GalreRex.Mail.Common.Enums;

namespace GalreRex.Mail.Common.Contracts;

public interface IHasCombinedFlags
{
	MailMessageFlags CombinedFlags { get; }
}
