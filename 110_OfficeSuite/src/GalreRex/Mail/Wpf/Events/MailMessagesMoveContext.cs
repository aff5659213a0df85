using System.Collections.Generic;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Events
{
	/// <summary>
	/// An object to encapsulate the properties of Contextual Move or Copy events for Mail Messages.
	/// </summary>
	public class MailMessagesMoveContext
	{
		/// <summary>
		/// Gets or sets mail messages to move or copy.
		/// </summary>
		public IEnumerable<MailMessageSummaryViewModel> MailMessages { get; set; }

		/// <summary>
		/// Gets or sets the value indicating if the action is copy (true) or move (false).
		/// </summary>
		public bool IsCopy { get; set; }

		/// <summary>
		/// Gets or sets email account to which the message belongs.
		/// </summary>
		public IMailAccount MailAccount { get; set; }

		/// <summary>
		/// Gets or sets the destination folder; if specified.
		/// </summary>
		public int DestinationFolderId { get; set; }

		/// <summary>
		/// Gets or sets source folder.
		/// </summary>
		public int SourceFolderId { get; set; }
	}
}
