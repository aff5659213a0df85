/*
 * A radio button whose look comes from its XAML. The static constructor makes "GradientFillRadio"
 * the default automation id for every instance.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;


namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for GradientFillRadioButton.xaml
    /// </summary>
    public partial class GradientFillRadioButton : RadioButton
    {
        static GradientFillRadioButton()
        {
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(GradientFillRadioButton), new FrameworkPropertyMetadata("GradientFillRadio"));
        }

        public GradientFillRadioButton()
        {
            InitializeComponent();
        }
    }
}
