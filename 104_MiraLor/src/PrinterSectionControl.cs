/*
 * Code-behind for a user control whose layout is declared in its XAML, with no logic of its own.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for PrinterSectionControl.xaml
    /// </summary>
    public partial class PrinterSectionControl : UserControl
    {
        public PrinterSectionControl()
        {
            // Builds the XAML-declared content into this control.
            this.InitializeComponent();
        }
    }
}
