using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;

namespace OfficeSuite.Organizer.App.Views.FileMenu;

/// <summary>
/// Interaction logic for InfoDialogView.xaml
/// </summary>
public partial class InfoDialogView : UserControl
{
    public InfoDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// DataContext must be an InfoDialogViewModel or the cast throws; CanExecute is not checked.
    /// </summary>
    private void AddAccount_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var viewModel = (InfoDialogViewModel)DataContext;
        viewModel.AddAccountCommand.Execute(null);
    }
}
