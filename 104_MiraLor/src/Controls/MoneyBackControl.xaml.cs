/*
 * Code-behind whose only work is loading its XAML through InitializeComponent.
 */
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

public partial class MoneyBackControl : UserControl
{
    public MoneyBackControl() => this.InitializeComponent();
}
