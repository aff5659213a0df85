using System.Windows.Controls;
using OfficeSuite.Organizer.App.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Views.FileMenu;

public partial class AccountDetailsView : UserControl
{
    private Microsoft.Xaml.Behaviors.EventTrigger confirmationTrigger;

    /// <summary>
    /// The view's layout is defined in its XAML; its code-behind answers the default account's confirmation.
    /// </summary>
    public AccountDetailsView()
    {
        InitializeComponent();

        // Making the shown account the default asks Yes or No first.
        DataContextChanged += (sender, e) =>
        {
            confirmationTrigger ??= this.AttachInteraction(null, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo });
            confirmationTrigger.SourceObject = (DataContext as AccountDetailsViewModel)?.ConfirmationDialogInteraction;
        };
    }
}
