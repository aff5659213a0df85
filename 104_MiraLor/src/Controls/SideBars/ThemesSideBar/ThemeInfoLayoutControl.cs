/*
 * A content control that adds a bindable ThemeName string, empty by default, so templates can show
 * a theme's name beside its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
public class ThemeInfoLayoutControl : ContentControl
{
    public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.Register("ThemeName", typeof(string), typeof(ThemeInfoLayoutControl), new PropertyMetadata(string.Empty));

    public string ThemeName
    {
        get { return (string)GetValue(ThemeNameProperty); }
        set { SetValue(ThemeNameProperty, value); }
    }
}
