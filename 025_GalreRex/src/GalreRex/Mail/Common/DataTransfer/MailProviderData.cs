using System.Collections.Generic;

namespace GalreRex.Mail.Common.DataTransfer;

public class MailProviderData
{
	public IEnumerable<string> ExcludeFolders { get; set; }
}
