/*
 * Groups the application, localization and optional source file that a mail viewer window is
 * opened with.
 */
using MiraLor.Localization;
using System.IO;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class MailViewerWindowContext
	{
		public IApplication Application { get; set; }
		public ILocalization Localization { get; set; }
		public FileInfo SourceFileInfo { get; set; }
	}
}
