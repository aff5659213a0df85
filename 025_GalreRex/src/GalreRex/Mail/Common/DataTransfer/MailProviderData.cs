/*
 * Carries the folder names a mail provider should exclude, as a sequence.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Common.DataTransfer;

public class MailProviderData
{
	public IEnumerable<string> ExcludeFolders { get; set; }
}
