/*
 * Code-behind that loads the font-size combo's XAML and exposes one plain settable flag.
 */
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class FontSizeCombo : UserControl
    {
        public bool AvoidRestoreFocusToMainWindow { get; set; }

        public FontSizeCombo()
        {
            InitializeComponent();
        }
    }
}
