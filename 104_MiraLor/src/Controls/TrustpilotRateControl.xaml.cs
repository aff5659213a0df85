/*
 * Code-behind for a rating user control. It loads its XAML and adds one string property, LogoKey.
 */
using System.Windows;
using System.Windows.Controls;

using CommunityToolkit.Mvvm.Input;

using QuareFen.Feedback;

namespace MiraLor.Controls;

public partial class TrustpilotRateControl : UserControl
{
    /// <summary>
    /// Unless it is set or bound, LogoKey returns this default string.
    /// </summary>
    public static readonly DependencyProperty LogoKeyProperty = DependencyProperty.Register(nameof(LogoKey), typeof(string), typeof(TrustpilotRateControl), new PropertyMetadata("Trustpilot_logo"));

    public TrustpilotRateControl()
    {
        InitializeComponent();
    }

    public string LogoKey
    {
        get => (string)GetValue(LogoKeyProperty);
        set => SetValue(LogoKeyProperty, value);
    }
}
