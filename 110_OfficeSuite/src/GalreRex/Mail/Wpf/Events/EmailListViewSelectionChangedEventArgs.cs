using System.Collections.Generic;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Events
{
	/// <summary>
	/// Encapsulates selection changed event arguments for Email List View.
	/// </summary>
	public class EmailListViewSelectionChangedEventArgs
	{
		/// <summary>
		/// Gets or sets the added items.
		/// </summary>
		/// <value>
		/// The added items.
		/// </value>
		public IEnumerable<MailMessageSummaryViewModel> AddedItems { get; set; }

		/// <summary>
		/// Gets or sets the removed items.
		/// </summary>
		/// <value>
		/// The removed items.
		/// </value>
		public IEnumerable<MailMessageSummaryViewModel> RemovedItems { get; set; }
	}
}
