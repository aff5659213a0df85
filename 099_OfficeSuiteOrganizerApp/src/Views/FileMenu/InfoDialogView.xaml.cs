using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using OfficeSuite.Organizer.App.Actions;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Views.FileMenu;

/// <summary>
/// Interaction logic for InfoDialogView.xaml
/// </summary>
public partial class InfoDialogView : UserControl
{
    private Microsoft.Xaml.Behaviors.EventTrigger addAccountTrigger;

    public InfoDialogView()
    {
        InitializeComponent();

        // While the page is shown, its view model's request to add an account opens the account wizard (the
        // registered window factory's); the view model outlives the page, so an unloaded page lets go of it.
        Loaded += (sender, e) =>
        {
            addAccountTrigger ??= this.AttachInteraction(null, new AddAccountAction
            {
                AccountWizardWindowFactory = ServiceLocator.Current.GetInstance<IAccountWizardWindowFactory>()
            });
            addAccountTrigger.SourceObject = (DataContext as InfoDialogViewModel)?.AddAccount;
        };
        Unloaded += (sender, e) => addAccountTrigger.SourceObject = null;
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
