/*
 * Once loaded, routes the window-wide Filter, Sort and SortDirection commands to the matching
 * commands of the DataContext view model through CompositeCommandBindings.
 */
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Controls
{
    public partial class MailListSortOptionsMenu : UserControl
    {
        public MailListSortOptionsMenu()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var globalCommands = OfficeSuite.Organizer.Wpf.Commands.WindowCommandsProvider.GetCommands(this);
            // DataContext must already be a MainLayoutMailListViewModel2 when Loaded fires,
            // because the bindings below read its commands right away.
            MainLayoutMailListViewModel2 viewModel = DataContext as MainLayoutMailListViewModel2;

            // Bindings registered for this control are cleared before the three are added, so
            // running this handler again does not add a second set.
            CompositeCommandBindings.Clear(this);

            CompositeCommandBindings.Bind(this, globalCommands.Filter,
                () => viewModel.FilterCommand, viewModel.FilterCommand);
            CompositeCommandBindings.Bind(this, globalCommands.Sort,
                () => viewModel.SortByCommand, viewModel.SortByCommand);
            CompositeCommandBindings.Bind(this, globalCommands.SortDirection,
                () => viewModel.ChangeSortDirectionCommand, viewModel.ChangeSortDirectionCommand);
        }
    }
}
