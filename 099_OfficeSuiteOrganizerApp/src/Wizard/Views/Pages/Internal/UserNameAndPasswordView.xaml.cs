/*
 * Provides a reusable credentials block for wizard pages. Its labels and the visibility of each
 * row are set through dependency properties by whatever XAML hosts it. By default the user name
 * and password rows are shown, while the server URL, display name and authentication rows are
 * collapsed, so they take no layout space until a page turns them on. When the control loads, it
 * can move keyboard focus straight to the password box.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
    public partial class UserNameAndPasswordView : UserControl
    {
        /// <summary>
        /// The label properties register no default metadata, so they stay null until the host sets
        /// them.
        /// </summary>
        public static readonly DependencyProperty UserNameLabelProperty =
            DependencyProperty.Register(nameof(UserNameLabel), typeof(string),
                typeof(UserNameAndPasswordView));

        public static readonly DependencyProperty ServerUrlLabelProperty =
            DependencyProperty.Register(nameof(ServerUrlLabel), typeof(string),
                typeof(UserNameAndPasswordView));

        public static readonly DependencyProperty UserPasswordLabelProperty =
            DependencyProperty.Register(nameof(UserPasswordLabel), typeof(string),
                typeof(UserNameAndPasswordView));

        public static readonly DependencyProperty UserNameVisibilityProperty =
            DependencyProperty.Register(nameof(UserNameVisibility), typeof(Visibility),
                typeof(UserNameAndPasswordView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ServerUrlVisibilityProperty =
            DependencyProperty.Register(nameof(ServerUrlVisibility), typeof(Visibility),
                typeof(UserNameAndPasswordView), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty DisplayNameVisibilityProperty =
            DependencyProperty.Register(nameof(DisplayNameVisibility), typeof(Visibility),
                typeof(UserNameAndPasswordView), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty PasswordVisibilityProperty =
            DependencyProperty.Register(nameof(PasswordVisibility), typeof(Visibility),
                typeof(UserNameAndPasswordView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// FocusPassword is read only in the Loaded handler, so changing it after load does not
        /// move focus.
        /// </summary>
        public static readonly DependencyProperty FocusPasswordProperty =
            DependencyProperty.Register(nameof(FocusPassword), typeof(bool),
                typeof(UserNameAndPasswordView), new PropertyMetadata(false));

        public static readonly DependencyProperty RequiresAuthenticationVisibilityProperty =
            DependencyProperty.Register(nameof(RequiresAuthenticationVisibility), typeof(Visibility),
                typeof(UserNameAndPasswordView), new PropertyMetadata(Visibility.Collapsed));

        public UserNameAndPasswordView()
        {
            InitializeComponent();
        }

        public bool FocusPassword
        {
            get => (bool)GetValue(FocusPasswordProperty);
            set => SetValue(FocusPasswordProperty, value);
        }

        public string UserNameLabel
        {
            get => (string)GetValue(UserNameLabelProperty);
            set => SetValue(UserNameLabelProperty, value);
        }

        public string ServerUrlLabel
        {
            get => (string)GetValue(ServerUrlLabelProperty);
            set => SetValue(ServerUrlLabelProperty, value);
        }

        public string UserPasswordLabel
        {
            get => (string)GetValue(UserPasswordLabelProperty);
            set => SetValue(UserPasswordLabelProperty, value);
        }

        public Visibility UserNameVisibility
        {
            get => (Visibility)GetValue(UserNameVisibilityProperty);
            set => SetValue(UserNameVisibilityProperty, value);
        }

        public Visibility ServerUrlVisibility
        {
            get => (Visibility)GetValue(ServerUrlVisibilityProperty);
            set => SetValue(ServerUrlVisibilityProperty, value);
        }

        public Visibility DisplayNameVisibility
        {
            get => (Visibility)GetValue(DisplayNameVisibilityProperty);
            set => SetValue(DisplayNameVisibilityProperty, value);
        }

        public Visibility PasswordVisibility
        {
            get => (Visibility)GetValue(PasswordVisibilityProperty);
            set => SetValue(PasswordVisibilityProperty, value);
        }

        public Visibility RequiresAuthenticationVisibility
        {
            get => (Visibility)GetValue(RequiresAuthenticationVisibilityProperty);
            set => SetValue(RequiresAuthenticationVisibilityProperty, value);
        }

        /// <summary>
        /// Focus goes to the password only when both conditions hold, so a page that collapses the
        /// password row never has focus sent to a hidden box. Loaded fires again whenever the
        /// control is re-added to the visual tree, and focus moves again each time.
        /// </summary>
        private void AccountUserNameAndPassword_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (FocusPassword && PasswordVisibility == Visibility.Visible)
                PasswordBox.Focus();
        }
    }
}
