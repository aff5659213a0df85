/*
 * Routes the main window's ShowStatuses command to the view model's command for opening the
 * activities window. The binding is registered once the view has loaded.
 */
namespace GalreRex.Mail.Wpf.Views
{
    using System.Windows;

    using GalreRex.Mail.Wpf.Commands;
    using GalreRex.Mail.Wpf.Controls;
    using GalreRex.Mail.Wpf.ViewModels;
    using GalreRex.Mail.Wpf.Core;

    public partial class StatusBarView : UserControlBase
    {
        public StatusBarView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            // DataContext must be a StatusBarViewModel and commands must be available, since both
            // are dereferenced here without a null check.
            var viewModel = DataContext as StatusBarViewModel;
            CompositeCommandBindings.RegisterCommand(this, mainWindowCommands.ShowStatuses, viewModel.OpenActivitiesWindowCommand);
        }
    }
}
