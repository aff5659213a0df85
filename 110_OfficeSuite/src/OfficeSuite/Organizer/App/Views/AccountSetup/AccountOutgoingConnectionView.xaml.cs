/*
 * Code-behind with one bindable switch, true by default, for enabling the user name and password
 * inputs.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	///   Interaction logic for AccountOutgoingConnectionView.xaml
	/// </summary>
	public partial class AccountOutgoingConnectionView : UserControl
	{
		#region Public Properties

		/// <summary>
		/// The default of true keeps the inputs enabled unless a binding or setter turns them off.
		/// </summary>
		public static readonly DependencyProperty IsUserNameAndPasswordEnabledProperty =
			DependencyProperty.Register("IsUserNameAndPasswordEnabled", typeof(bool), typeof(AccountOutgoingConnectionView), new PropertyMetadata(true));

		public bool IsUserNameAndPasswordEnabled
		{
			get { return (bool)GetValue(IsUserNameAndPasswordEnabledProperty); }
			set { SetValue(IsUserNameAndPasswordEnabledProperty, value);  }
		}

		#endregion

		#region Constructor

		public AccountOutgoingConnectionView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
