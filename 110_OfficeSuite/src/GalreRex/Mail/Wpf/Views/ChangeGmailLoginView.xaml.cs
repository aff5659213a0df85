/*
 * Starts authentication on its view model once the view is loaded, and cancels it when the hosting
 * window closes. It also exposes the mail account and the connection type as dependency properties
 * for binding.
 */
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.Controls;
using GalreRex.Mail.Wpf.ViewModels;
using System.Windows;

namespace GalreRex.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for ChangeGmailLoginView.xaml
	/// </summary>
	public partial class ChangeGmailLoginView : UserControlBase
	{
		public static readonly DependencyProperty MailAccountProperty =
			DependencyProperty.Register("MailAccount", typeof(IMailAccount), typeof(ChangeGmailLoginView));

		public static readonly DependencyProperty ConnectionTypeProperty =
			DependencyProperty.Register("ConnectionType", typeof(ConnectionType), typeof(ChangeGmailLoginView));

		public ChangeGmailLoginView()
		{
			InitializeComponent();
			this.Loaded += OnLoaded;
		}

		/// <summary>
		/// Nothing happens unless the DataContext is a ChangeGmailLoginViewModel and the view sits
		/// inside a window. The Closed handler is attached before Authenticate is called, so
		/// closing the window during authentication calls Cancel.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is ChangeGmailLoginViewModel viewModel)
			{
				Window window = Window.GetWindow(this);
				if (window != null)
				{
					window.Closed += (o, args) =>
					{
						viewModel.Cancel();
					};
					viewModel.Authenticate();
				}
			}
		}

		public IMailAccount MailAccount
		{
			get { return (IMailAccount)GetValue(MailAccountProperty); }
			set
			{
				SetValue(MailAccountProperty, value);
			}
		}

		public ConnectionType ConnectionType
		{
			get { return (ConnectionType)GetValue(ConnectionTypeProperty); }
			set { SetValue(ConnectionTypeProperty, value); }
		}
	}
}
