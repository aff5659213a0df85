using GalreRex.Organizer.Common.Enums;

namespace GalreRex.Mail.Common.Contracts;

public interface IHasImportance
{
	MailImportance Importance { get; }
}
