/*
 * The constructor only runs InitializeComponent, which loads the markup-defined menu item.
 */
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.MenuBar.MenuItems;

public partial class ReviewMenuItem
{
    public ReviewMenuItem()
    {
        InitializeComponent();
    }
}
