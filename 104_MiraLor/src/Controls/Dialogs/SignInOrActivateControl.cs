/*
 * A XAML-backed stack panel with two bindable command properties, SignInCommand and
 * ActivateCommand, and a switchable automation peer.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs
{
    public partial class SignInOrActivateControl : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // When the AutomatableContainers flag is off, the panel falls back to the standard
            // StackPanel peer.
            if (!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }

            // When the flag is on, a container peer wrapping this panel is used instead.
            return new AutomatableContainerPeer(this);
        }

        public SignInOrActivateControl()
        {
            // This loads the markup from the partial class's XAML half, so the content is built
            // before any property is set.
            InitializeComponent();
        }

        /// <summary>
        /// The default is null, so nothing is bound until a command is assigned.
        /// </summary>
        public static readonly DependencyProperty SignInCommandProperty = DependencyProperty.Register("SignInCommand", typeof(ICommand), typeof(SignInOrActivateControl), new PropertyMetadata(null));

        public ICommand SignInCommand
        {
            get { return (ICommand)GetValue(SignInCommandProperty); }
            set { SetValue(SignInCommandProperty, value); }
        }

        public static readonly DependencyProperty ActivateCommandProperty = DependencyProperty.Register("ActivateCommand", typeof(ICommand), typeof(SignInOrActivateControl), new PropertyMetadata(null));

        public ICommand ActivateCommand
        {
            get { return (ICommand)GetValue(ActivateCommandProperty); }
            set { SetValue(ActivateCommandProperty, value); }
        }
    }
}
