/*
 * Code-behind for a XAML user control that only loads its markup.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Fallback;

public partial class MonthlyFallbackLifetimeControl : UserControl
{
    public MonthlyFallbackLifetimeControl()
    {
        InitializeComponent();
    }
}
