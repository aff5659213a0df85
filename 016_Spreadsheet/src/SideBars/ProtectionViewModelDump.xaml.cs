/*
 * Code-behind that only loads its XAML layout, with no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.SideBars;

public partial class ProtectionViewModelDump : UserControl
{
    public ProtectionViewModelDump()
    {
        InitializeComponent();
    }
}
