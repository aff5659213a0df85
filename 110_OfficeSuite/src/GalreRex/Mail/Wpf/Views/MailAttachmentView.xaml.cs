/*
 * Closes the attachments context menu whenever a touch reaches this WPF user control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for MailAttachmentView.xaml
	/// </summary>
	public partial class MailAttachmentView : UserControl
	{
		public MailAttachmentView()
		{
			InitializeComponent();
			TouchDown += MailAttachmentView_TouchDown;
		}

		private void MailAttachmentView_TouchDown(object sender, TouchEventArgs e)
		{
			// TryFindResource returns null rather than throwing when the key is missing, so the
			// menu may be absent.
			var contextMenu = TryFindResource("attachmentsViewContextMenu") as ContextMenu;

			if(contextMenu != null)
			{
				contextMenu.IsOpen = false;
			}
		}
	}
}
