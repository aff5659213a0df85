using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
    public partial class ManualSetupIncomingConnectionView : UserControl
    {
        /// <summary>
        /// Defaults to true, so account type stays editable unless a parent binds it to false.
        /// </summary>
        public static readonly DependencyProperty IsAccountTypeEnabledProperty =
            DependencyProperty.Register(
                nameof(IsAccountTypeEnabled),
                typeof(bool),
                typeof(ManualSetupIncomingConnectionView),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true, so the credential fields stay editable unless a parent binds it to
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsUserNameAndPasswordEnabledProperty =
            DependencyProperty.Register(
                nameof(IsUserNameAndPasswordEnabled),
                typeof(bool),
                typeof(ManualSetupIncomingConnectionView),
                new PropertyMetadata(true));

        public ManualSetupIncomingConnectionView()
        {
            InitializeComponent();

            // handledEventsToo is true so Enter is still seen even if the text box or another
            // handler already marked the key as handled.
            PortInput.AddHandler(Keyboard.PreviewKeyDownEvent, new KeyEventHandler(PortInput_PreviewKeyDown), true);
        }

        /// <summary>
        /// Use this property to disable Account type.
        /// Allow the user to edit the form, but do not allow changes in Account type.
        /// </summary>
        public bool IsAccountTypeEnabled
        {
            get => (bool)GetValue(IsAccountTypeEnabledProperty);
            set => SetValue(IsAccountTypeEnabledProperty, value);
        }

        /// <summary>
        /// Use this property to disable user name and password.
        /// Allow the user to edit the form, but do not allow changes in user name and password.
        /// This will not encrypt the password in any way.
        /// </summary>
        public bool IsUserNameAndPasswordEnabled
        {
            get => (bool)GetValue(IsUserNameAndPasswordEnabledProperty);
            set => SetValue(IsUserNameAndPasswordEnabledProperty, value);
        }

        /// <summary>
        /// Enter pushes the port text into the source right away, so the bound value updates
        /// without the box losing focus.
        /// </summary>
        private void PortInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            
            var txtBox = sender as TextBox;
            // Assumes the sender has a Text binding; a text box without one would make
            // UpdateSource throw on null.
            txtBox?.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }
    }
}
