/*
 * Code-behind exposing two bindable switches, both true by default, that let the hosting view
 * enable or disable the account type and the user name and password inputs.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Extensions;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	///   Interaction logic for AccountIncomingConnectionView.xaml
	/// </summary>
	public partial class AccountIncomingConnectionView : UserControl
	{
		#region Public Properties

		/// <summary>
		/// Registered on this type so XAML can bind it. WPF bindings call SetValue directly and
		/// skip the CLR wrapper, so logic added to the wrapper would not run.
		/// </summary>
		public static readonly DependencyProperty
			IsAccountTypeEnabledProperty =
				DependencyProperty.Register("IsAccountTypeEnabled", typeof(bool), typeof(AccountIncomingConnectionView), new PropertyMetadata(true));

		public bool IsAccountTypeEnabled
		{
			get { return (bool)GetValue(IsAccountTypeEnabledProperty); }
			set { SetValue(IsAccountTypeEnabledProperty, value);  }
		}

		public static readonly DependencyProperty 
			IsUserNameAndPasswordEnabledProperty = 
				DependencyProperty.Register("IsUserNameAndPasswordEnabled", typeof(bool), typeof(AccountIncomingConnectionView), new PropertyMetadata(true));

		public bool IsUserNameAndPasswordEnabled
		{
			get { return (bool)GetValue(IsUserNameAndPasswordEnabledProperty); }
			set { SetValue(IsUserNameAndPasswordEnabledProperty, value); }
		}

		#endregion

		#region Constructor

		public AccountIncomingConnectionView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
