/*
 * Code-behind for a text-editing toolbar: it keeps keyboard focus from moving elsewhere unless the
 * target is a combo box or text box, and routes the font-size buttons to the font-size combo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls.Browser;

/// <summary>
/// Interaction logic for BrowserEditTextToolbar.xaml
/// </summary>
public partial class BrowserEditTextToolbar
{
    public BrowserEditTextToolbar()
    {
        InitializeComponent();
    }

    protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        // Setting Handled here cancels the focus change, so clicking other toolbar controls leaves
        // focus where it was.
        if (e.NewFocus is not ComboBox &&
            e.NewFocus is not TextBox)
            e.Handled = true;
    }

    private void IncreaseFontButton_OnClick(object sender, RoutedEventArgs e) => this.comboFontSize.IncrementFontSize();

    private void DecreaseFontButton_OnClick(object sender, RoutedEventArgs e) => this.comboFontSize.DecrementFontSize();
}
