/*
 * Code-behind whose only logic is loading the control's XAML content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.MultiplePlans;

public partial class NewMultiplePlansControl : UserControl
{
    public NewMultiplePlansControl()
    {
        InitializeComponent();
    }
}
