using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Specialized radio button so it is easier to style and reference in themes
    /// </summary>
    public partial class SolidFillRadioButton : RadioButton
    {
        static SolidFillRadioButton()
        {
            // A fixed default automation id lets UI automation find this button without setting
            // one in XAML.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(SolidFillRadioButton), new FrameworkPropertyMetadata("SolidFillRadio"));
        }

        public SolidFillRadioButton()
        {
            InitializeComponent();
        }
    }
}
