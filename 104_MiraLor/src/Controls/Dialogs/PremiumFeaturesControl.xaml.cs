/*
 * Code-behind for a control that exposes a bindable list of feature view models for its XAML to
 * display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MiraLor.Controls.Dialogs.GoPremium.Features;

namespace MiraLor.Controls.Dialogs;

/// <summary>
/// Interaction logic for PremiumFeaturesControl.xaml
/// </summary>
public partial class PremiumFeaturesControl
{
    /// <summary>
    /// Registered with default metadata, so the list is null until a binding or caller sets it, and
    /// no change callback runs.
    /// </summary>
    public static readonly DependencyProperty FeaturesListProperty = DependencyProperty.Register(
        nameof(FeaturesList), typeof(IEnumerable<FeatureViewModel>),
        typeof(PremiumFeaturesControl), new());
    
    public PremiumFeaturesControl()
    {
        InitializeComponent();
    }

    public IEnumerable<FeatureViewModel> FeaturesList
    {
        get => (IEnumerable<FeatureViewModel>)GetValue(FeaturesListProperty);
        set => SetValue(FeaturesListProperty, value);
    }
}
