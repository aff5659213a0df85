/*
 * Code-behind for a ComboBox whose content is declared in its XAML markup.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for OutputColorComboBox.xaml
    /// </summary>
    public partial class OutputColorComboBox : ComboBox
    {
        public OutputColorComboBox()
        {
            // Loads the XAML markup into this instance.
            this.InitializeComponent();
        }
    }
}
