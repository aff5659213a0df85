/*
 * Reusable user name and password input whose labels, read-only and enabled states, user name
 * visibility and initial focus are all set through dependency properties. The Loaded handler reads
 * FocusPassword and moves focus to the password box only when it is true.
 */
using OfficeSuite.Organizer.Wpf.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.AccountSetup
{
	/// <summary>
	///   Interaction logic for AccountUserNameAndPassword.xaml
	/// </summary>
	public partial class AccountUserNameAndPassword : UserControl
	{
		#region Dependency Properties

		/// <summary>
		/// No metadata is given, so both labels default to null until a binding or setter supplies
		/// text.
		/// </summary>
		public static readonly DependencyProperty UserNameLabelProperty = DependencyProperty.Register("UserNameLabel", typeof (string), typeof (AccountUserNameAndPassword));

		public static readonly DependencyProperty UserPasswordLabelProperty = DependencyProperty.Register("UserPasswordLabel", typeof (string),
		                                                                                                  typeof (AccountUserNameAndPassword));

		/// <summary>
		/// Defaults to false, leaving the user name editable.
		/// </summary>
		public static readonly DependencyProperty IsUserNameReadOnlyProperty = DependencyProperty.Register("IsUserNameReadOnly", typeof (bool),
		                                                                                                   typeof (AccountUserNameAndPassword),
		                                                                                                   new PropertyMetadata(false));

		/// <summary>
		/// Defaults to true, so the password input is enabled unless turned off.
		/// </summary>
		public static readonly DependencyProperty IsUserPasswordEnabledProperty =
			DependencyProperty.Register("IsUserPasswordEnabled", typeof (bool), typeof(AccountUserNameAndPassword), new PropertyMetadata(true));

		/// <summary>
		/// Read only in the Loaded handler, so it must be set before the control loads to have an
		/// effect; changing it afterwards does not move focus.
		/// </summary>
		public static readonly DependencyProperty FocusPasswordProperty = DependencyProperty.Register("FocusPassword", typeof (bool),
		                                                                                               typeof (AccountUserNameAndPassword),
		                                                                                               new PropertyMetadata(false));

		public bool FocusPassword
		{
			get { return (bool) GetValue(FocusPasswordProperty); }
			set { SetValue(FocusPasswordProperty, value); }
		}

		/// <summary>
		/// Defaults to Visibility.Visible when nothing sets it.
		/// </summary>
		public static readonly DependencyProperty UserNameVisibilityProperty =
			DependencyProperty.Register("UserNameVisibility", typeof(Visibility),
			                            typeof(AccountUserNameAndPassword),
			                            new PropertyMetadata(Visibility.Visible));

		#endregion		

        #region Constructor

        public AccountUserNameAndPassword()
		{
			InitializeComponent();

		}

        #endregion

        #region Public Properties

        public string UserNameLabel
		{
			get { return (string)GetValue(UserNameLabelProperty); }
			set { SetValue(UserNameLabelProperty, value); }
		}

		public string UserPasswordLabel
		{
			get { return (string)GetValue(UserPasswordLabelProperty); }
			set { SetValue(UserPasswordLabelProperty, value); }
		}

		public bool IsUserNameReadOnly
		{
			get { return (bool)GetValue(IsUserNameReadOnlyProperty); }
			set { SetValue(IsUserNameReadOnlyProperty, value); }
		}

		public bool IsUserPasswordEnabled
		{
			get { return (bool)GetValue(IsUserPasswordEnabledProperty); }
			set { SetValue(IsUserPasswordEnabledProperty, value); }
		}

		public Visibility UserNameVisibility
		{
			get { return (Visibility)GetValue(UserNameVisibilityProperty); }
			set { SetValue(UserNameVisibilityProperty, value); }
		}

        #endregion

        /// <summary>
        /// Focus() gives the password box both keyboard and logical focus if it can take focus.
        /// When FocusPassword is false, focus is left where it was.
        /// </summary>
        private void AccountUserNameAndPassword_OnLoaded(object sender, RoutedEventArgs e)
		{
			if( FocusPassword )
			{
				this.PasswordBox.Focus();
			}
		}
	}
}
