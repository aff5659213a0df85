/*
 * Code-behind for the info dialog that runs the view model's add-account command on a left mouse
 * press.
 */
using System.Windows.Input;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    public partial class InfoDialogView
    {        
        public InfoDialogView()
        {
            InitializeComponent();
        }

        private void AddAccount_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A direct cast, so a DataContext of another type throws here.
            var viewModel = (InfoDialogViewModel) DataContext;
            viewModel.AddAccountCommand.Execute(null);
        }
    }
}
