/*
 * A user control that exposes display text, a read-only flag for that text, an email address and a
 * subject as dependency properties for its XAML to bind to. All four bind two-way by default, so
 * edits inside the control flow back to the caller's bound values without Mode=TwoWay. The strings
 * default to empty and the flag defaults to false.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for EmailLinkTabControl.xaml
    /// </summary>
    public partial class EmailLinkTabControl : UserControl
    {
        public static readonly DependencyProperty TextToDisplayProperty = DependencyProperty.Register(nameof(TextToDisplay), typeof(string), typeof(EmailLinkTabControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Defaults to false, so a caller that never sets it leaves the display text editable.
        /// </summary>
        public static readonly DependencyProperty TextToDisplayReadOnlyProperty = DependencyProperty.Register(nameof(TextToDisplayReadOnly), typeof(bool), typeof(EmailLinkTabControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty EmailAddressProperty = DependencyProperty.Register(nameof(EmailAddress), typeof(string), typeof(EmailLinkTabControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SubjectProperty = DependencyProperty.Register(nameof(Subject), typeof(string), typeof(EmailLinkTabControl), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static EmailLinkTabControl()
        {
            // Gives every instance the automation id "EmailTabs" unless a local value overrides
            // it, which lets UI automation find the control.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(EmailLinkTabControl), new FrameworkPropertyMetadata("EmailTabs"));
        }

        public EmailLinkTabControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue, because bindings and styles go
        /// straight to the dependency property and would skip any extra logic added here.
        /// </summary>
        public string TextToDisplay
        {
            get { return (string)GetValue(TextToDisplayProperty); }
            set { SetValue(TextToDisplayProperty, value); }
        }

        public bool TextToDisplayReadOnly
        {
            get { return (bool)GetValue(TextToDisplayReadOnlyProperty); }
            set { SetValue(TextToDisplayReadOnlyProperty, value); }
        }

        public string EmailAddress
        {
            get { return (string)GetValue(EmailAddressProperty); }
            set { SetValue(EmailAddressProperty, value); }
        }

        public string Subject
        {
            get { return (string)GetValue(SubjectProperty); }
            set { SetValue(SubjectProperty, value); }
        }
    }
}
