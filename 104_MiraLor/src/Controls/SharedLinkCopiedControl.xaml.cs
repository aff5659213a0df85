/*
 * Code-behind for a user control that only loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

using CommunityToolkit.Mvvm.Input;

namespace MiraLor.Controls;

public partial class SharedLinkCopiedControl : UserControl
{
    public SharedLinkCopiedControl()
    {
        InitializeComponent();
    }
}
