/*
 * Defines a button with a string LabelContent dependency property that defaults to empty. Every
 * LanguageButton gets the automation id "LanguageButton" unless one is set on the instance. The
 * static constructor registers and overrides both before any instance exists, and the CLR property
 * only wraps GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for LanguageButton.xaml
    /// </summary>
    public partial class LanguageButton : Button
    {
        public static readonly DependencyProperty LabelContentProperty;

        static LanguageButton()
        {
            LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string), typeof(LanguageButton), new PropertyMetadata(string.Empty));
            // Overriding metadata changes the default only for this type, so other controls keep
            // their own automation id defaults.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(LanguageButton), new FrameworkPropertyMetadata("LanguageButton"));
        }

        public LanguageButton()
        {
            InitializeComponent();
        }

        public string LabelContent
        {
            get
            {
                return (string)GetValue(LabelContentProperty);
            }
            set
            {
                SetValue(LabelContentProperty, value);
            }
        }
    }
}
