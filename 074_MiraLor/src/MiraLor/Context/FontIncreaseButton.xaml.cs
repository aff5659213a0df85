/*
 * A Fluent ribbon button that loads its XAML. Its static constructor overrides the default UI
 * Automation id for this type, so every instance reports that id unless one sets its own.
 */
using System.Windows.Automation;

namespace MiraLor.Context
{
    public partial class FontIncreaseButton : Fluent.Button
    {
        static FontIncreaseButton()
        {
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(FontIncreaseButton), new System.Windows.FrameworkPropertyMetadata("FontIncreaseCommonButton"));
        }

        public FontIncreaseButton()
        {
            InitializeComponent();
        }
    }
}
