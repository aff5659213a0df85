/*
 * Holds a dialog page's layout in XAML and adds a bindable Title.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.FileMenu;

/// <summary>
/// Interaction logic for MenuDialogView.xaml
/// </summary>
public partial class MenuDialogView : UserControl
{
    public MenuDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Title defaults to an empty string, so it is never null when nothing is set.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(MenuDialogView), new PropertyMetadata(string.Empty));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
