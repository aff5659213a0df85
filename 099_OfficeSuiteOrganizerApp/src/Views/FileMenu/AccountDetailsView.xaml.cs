using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.FileMenu;

public partial class AccountDetailsView : UserControl
{
    /// <summary>
    /// The view's layout is defined entirely in its XAML.
    /// </summary>
    public AccountDetailsView()
    {
        InitializeComponent();
    }
}
