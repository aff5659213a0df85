/*
 * Routes the print preview's next, previous, first, last and go-to page commands to a
 * FileMenuPrintViewModel taken from the user control's DataContext. The bindings are added on the
 * first DataContext change that yields such a view model, and never again. Each execute and
 * can-execute lambda captures that one view model instance.
 */
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Behaviors
{
    public class PrintPreviewNavigationBehavior : Behavior<UserControl>
    {
        private bool commandsAttached;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The flag stops a later DataContext change from adding a second set of bindings. The
            // existing bindings keep calling the first captured view model even if the DataContext
            // is replaced.
            if (!commandsAttached)
            {
                if (AssociatedObject.DataContext is FileMenuPrintViewModel viewModel)
                {
                    UIHelper.AddHandledCommandBinding(AssociatedObject, NavigationCommands.NextPage, (arg) => viewModel.NavigatePageNext(), () => viewModel.CanNavigatePageNext);
                    UIHelper.AddHandledCommandBinding(AssociatedObject, NavigationCommands.PreviousPage, (arg) => viewModel.NavigatePagePrev(), () => viewModel.CanNavigatePagePrev);
                    UIHelper.AddHandledCommandBinding(AssociatedObject, NavigationCommands.FirstPage, (arg) => viewModel.NavigatePageFirst(), () => viewModel.CanNavigatePageFirst);
                    UIHelper.AddHandledCommandBinding(AssociatedObject, NavigationCommands.LastPage, (arg) => viewModel.NavigatePageLast(), () => viewModel.CanNavigatePageLast);
                    // GoToPage passes the command parameter unchanged to NavigateTo.
                    UIHelper.AddHandledCommandBinding(AssociatedObject, NavigationCommands.GoToPage, (arg) => viewModel.NavigateTo(arg), () => viewModel.CanNavigateTo);
                    commandsAttached = true;
                }
            }
        }
    }
}
