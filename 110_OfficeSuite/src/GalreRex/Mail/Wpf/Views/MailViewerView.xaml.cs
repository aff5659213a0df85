/*
 * Once loaded, links the main window's Print command to the print command of the nested mail
 * viewer, so printing from the window prints the mail shown in this view.
 */
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Controls;
using System.Windows;

namespace GalreRex.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for MailViewerView.xaml
	/// </summary>
	public partial class MailViewerView : UserControlBase
	{
		public static readonly DependencyProperty MailViewContextProperty = DependencyProperty.Register("MailViewContext", typeof(MailViewContext), typeof(MailViewerView));

		public MailViewContext MailViewContext
		{
			get { return (MailViewContext)GetValue(MailViewContextProperty); }
			set { SetValue(MailViewContextProperty, value); }
		}

		public MailViewerView()
		{
			InitializeComponent();
			Loaded += MailViewerView_Loaded;
		}

		private void MailViewerView_Loaded(object sender, RoutedEventArgs e)
		{
			MailDetailsView mailDetails = mailDetailsView;
			// When no main window commands are found, registration is skipped and the window's
			// Print does not reach this viewer.
			IMainWindowCommands cmds = WindowCommandsProvider.GetCommands(this);

			if (cmds != null)
			{
				CompositeCommandBindings.RegisterCommand(
					this,
                    cmds.Print,
					mailDetails.mailViewer.Commands.PrintCommand);
            }
		}
	}
}
