using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Fallback;

public partial class TrialFallbackLifetimeControl : UserControl
{
    public TrialFallbackLifetimeControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Defaults to false, so the panel shows no discount unless this is set.
    /// </summary>
    public bool HasDiscount
    {
        get { return (bool)GetValue(HasDiscountProperty); }
        set { SetValue(HasDiscountProperty, value); }
    }

    // Using a DependencyProperty as the backing store for HasDiscount.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty HasDiscountProperty =
        DependencyProperty.Register("HasDiscount", typeof(bool), typeof(TrialFallbackLifetimeControl), new PropertyMetadata(false));
}
