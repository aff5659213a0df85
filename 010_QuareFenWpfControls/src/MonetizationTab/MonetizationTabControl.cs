/*
 * Lookless control for a two-option selector with a badge. Its template reads which option is
 * selected, the labels of the primary and secondary options, and the badge text from these
 * dependency properties.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Localization.Resources;

namespace QuareFen.Wpf.Controls.MonetizationTab;

public class MonetizationTabControl : Control
{
    /// <summary>
    /// Defaults to the primary option. AffectsRender makes the control render again whenever the
    /// selection changes.
    /// </summary>
    public static readonly DependencyProperty IsPrimarySelectedProperty = 
        DependencyProperty.Register("IsPrimarySelected", typeof(bool),
            typeof(MonetizationTabControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Null by default, so a template bound to it receives no text until a badge value is assigned.
    /// </summary>
    public static readonly DependencyProperty BadgeTextProperty =
        DependencyProperty.Register("BadgeText", typeof(string),
            typeof(MonetizationTabControl), new PropertyMetadata(null));

    /// <summary>
    /// The localized default labels are read once, when the static fields initialize. A later
    /// change of UI culture therefore leaves both defaults as they were; set PrimaryLabel or
    /// SecondaryLabel explicitly to change them.
    /// </summary>
    public static readonly DependencyProperty PrimaryLabelProperty = DependencyProperty.Register("PrimaryLabel", typeof(string),
                                                                                           typeof(MonetizationTabControl), new PropertyMetadata(SharedStrings.MonetizationTabYearly));

    public static readonly DependencyProperty SecondaryLabelProperty = DependencyProperty.Register("SecondaryLabel", typeof(string),
                                                                                           typeof(MonetizationTabControl), new PropertyMetadata(SharedStrings.MonetizationTabMonthly));

    public bool IsPrimarySelected
    {
        get => (bool)GetValue(IsPrimarySelectedProperty);
        set => SetValue(IsPrimarySelectedProperty, value);
    }

    public string BadgeText
    {
        get => (string)GetValue(BadgeTextProperty);
        set => SetValue(BadgeTextProperty, value);
    }

    public string PrimaryLabel
    {
        get => (string)GetValue(PrimaryLabelProperty);
        set => SetValue(PrimaryLabelProperty, value);
    }

    public string SecondaryLabel
    {
        get => (string)GetValue(SecondaryLabelProperty);
        set => SetValue(SecondaryLabelProperty, value);
    }
}
