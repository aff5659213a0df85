/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace OnlineImageSearch;

public partial class SearchProgressScreen : UserControl
{
    public SearchProgressScreen()
    {
        InitializeComponent();
    }
}
