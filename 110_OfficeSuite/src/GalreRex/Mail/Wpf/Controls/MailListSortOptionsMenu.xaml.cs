/*
 * Connects this menu's window-level filter, sort and sort-direction commands to the matching
 * commands of its EmailListViewModel once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.Controls
{
    public partial class MailListSortOptionsMenu : UserControl
    {
        public MailListSortOptionsMenu()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Runs on Loaded, when the control sits in its window's tree and has its inherited
        /// DataContext, which must be an EmailListViewModel; registration repeats on each Loaded
        /// event.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var commands = WindowCommandsProvider.GetCommands(this);
            var dataContext = DataContext as EmailListViewModel;

            CompositeCommandBindings.RegisterCommand(this, commands.Filter, dataContext.FilterCommand);
            CompositeCommandBindings.RegisterCommand(this, commands.Sort, dataContext.SortByCommand);
            CompositeCommandBindings.RegisterCommand(this, commands.SortDirection, dataContext.ChangeSortDirectionCommand);
        }
    }
}
