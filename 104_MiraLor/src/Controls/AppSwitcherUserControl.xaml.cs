using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls;

public partial class AppSwitcherUserControl : UserControl
{
    /// <summary>
    /// Defaults to false. As a dependency property, IsGalleTra can be bound, styled or set from
    /// XAML.
    /// </summary>
    public static readonly DependencyProperty IsGalleTraProperty =
        DependencyProperty.Register(nameof(IsGalleTra), typeof(bool),
            typeof(AppSwitcherUserControl), new PropertyMetadata(false));

    public AppSwitcherUserControl()
    {
        InitializeComponent();
    }

    public bool IsGalleTra
    {
        get => (bool)GetValue(IsGalleTraProperty);
        set => SetValue(IsGalleTraProperty, value);
    }
}
