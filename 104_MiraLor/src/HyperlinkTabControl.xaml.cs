/*
 * A user control exposing three dependency properties: a display text, a read-only flag for that
 * text, and a web address. All three bind two-way by default, so a binding in XAML pushes edits
 * back to its source without needing Mode=TwoWay. The static constructor sets one automation id at
 * the type level, which every instance shares. The instance constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for HyperlinkTabControl.xaml
    /// </summary>
    public partial class HyperlinkTabControl : UserControl
    {
        #region [ DP Text To Display ]
        /// <summary>
        /// The default is an empty string rather than null, so the getter's cast yields "" until
        /// something sets a value.
        /// </summary>
        public static readonly DependencyProperty TextToDisplayProperty =
           DependencyProperty.Register(
                name: nameof(TextToDisplay),
                propertyType: typeof(string),
                ownerType: typeof(HyperlinkTabControl),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: string.Empty,
                    flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        public string TextToDisplay
        {
            get => (string)GetValue(TextToDisplayProperty);
            set => SetValue(TextToDisplayProperty, value);
        }
        #endregion

        #region [ DP Text To Display Read-Only ]

        /// <summary>
        /// A boolean flag that defaults to false and also binds two-way by default. It is
        /// registered in the same way as the text property above.
        /// </summary>
        public static readonly DependencyProperty TextToDisplayReadOnlyProperty =
          DependencyProperty.Register(nameof(TextToDisplayReadOnly),
              typeof(bool),
              typeof(HyperlinkTabControl),
              new FrameworkPropertyMetadata(
                  defaultValue: false,
                  flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
              ));

        public bool TextToDisplayReadOnly
        {
            get => (bool)GetValue(TextToDisplayReadOnlyProperty);
            set => SetValue(TextToDisplayReadOnlyProperty, value);
        }

        #endregion

        #region [ DP Web Address ]

        /// <summary>
        /// The same pattern as TextToDisplay: a string defaulting to empty that writes back through
        /// two-way bindings.
        /// </summary>
        public static readonly DependencyProperty WebAddressProperty =
           DependencyProperty.Register(
               nameof(WebAddress),
               typeof(string),
               typeof(HyperlinkTabControl),
               new FrameworkPropertyMetadata(
                   defaultValue: string.Empty,
                   flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
               );

        public string WebAddress
        {
            get => (string)GetValue(WebAddressProperty);
            set => SetValue(WebAddressProperty, value);
        }

        #endregion

        static HyperlinkTabControl()
        {
            // the static constructor is used for overriding the Automation ID for this control
            // as it doesn't support automatic discovery

            const string AutomationId = "UrlTabs";

            // Overriding the metadata of the attached AutomationId property makes every instance
            // of this type report the same id unless a local value is set. WPF throws if metadata
            // is overridden twice for the same type, and the static constructor guarantees this
            // runs once.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(
                    typeof(HyperlinkTabControl),
                    new FrameworkPropertyMetadata(AutomationId));
        }

        public HyperlinkTabControl()
        {
            InitializeComponent();
        }
    }
}
