using System.Windows;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Styles;

/// <summary>
/// LayoutType Attached Value Used for Correct update ActiveSkin Property when MainLayoutType Changes
/// </summary>
public static class LayoutType
{
    /// <summary>
    /// Reads the attached layout type; an element with no value set reports the Ribbon default
    /// registered below.
    /// </summary>
    public static MainLayoutType GetMainLayoutType(DependencyObject obj)
    {
        return (MainLayoutType)obj.GetValue(MainLayoutTypeProperty);
    }

    /// <summary>
    /// Setting this on an element lets styles react when the main layout type changes.
    /// </summary>
    public static void SetMainLayoutType(DependencyObject obj, MainLayoutType value)
    {
        obj.SetValue(MainLayoutTypeProperty, value);
    }

    // Using a DependencyProperty as the backing store for MainLayoutType.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty MainLayoutTypeProperty =
        DependencyProperty.RegisterAttached("MainLayoutType", typeof(MainLayoutType), typeof(LayoutType), 
            new FrameworkPropertyMetadata(MainLayoutType.Ribbon));
}
