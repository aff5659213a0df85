/*
 * A window with tabs for the symbol grid (SymbolControl) and, optionally, a list of special
 * characters. Without special characters, that tab is removed and the tab headers are collapsed
 * once the template exists, so the grid shows on its own. Insert dispatches on the selected tab.
 * The special-characters tab goes through the view model's command, and otherwise SymbolControl
 * inserts. The constructor sets DataContext to the window itself, so the view-model checks only
 * pass after a caller replaces it.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for InsertSymbolDialog.xaml
    /// </summary>
    public partial class InsertSymbolDialog : DialogWindow2
    {
        public InsertSymbolDialog(bool showSpecialCharacters = false)
        {
            InitializeComponent();
            DataContext = this;

            if (!showSpecialCharacters)
            {
                xTabs.Items.Remove(xSpecialCharactersTab);
                // With the other tab gone, the margin is removed so the symbol control fills the
                // space.
                SymbolControl.Margin = new Thickness(0d);
                this.xTabs.Loaded += this.XTabs_Loaded;
            }
        }

        private void XTabs_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes this run only once, even if Loaded fires again after the
            // control is re-added to the visual tree.
            this.xTabs.Loaded -= this.XTabs_Loaded;
            // ApplyTemplate makes sure the template parts exist so that FindName can find them. If
            // the template has no "headersGrid", nothing is hidden.
            this.xTabs.ApplyTemplate();
            if (this.xTabs.Template.FindName("headersGrid", this.xTabs) is FrameworkElement headers)
            {
                headers.Visibility = Visibility.Collapsed;
            }
        }

        private void XCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.xTabs.SelectedItem == xSpecialCharactersTab)
            {
                this.InsertSelectedSpecialCharacter();
                return;
            }

            // The view model resets SelectedRecentSymbol to -1 whenever a main-grid symbol is
            // chosen, so this tells SymbolControl which table to insert from. It is false whenever
            // DataContext is not the view model.
            bool isRecentTableVisible = (this.DataContext is InsertSymbolViewModel viewModel
                && viewModel.SelectedRecentSymbol > -1);

            SymbolControl.OnInsertCharacter(isRecentTableVisible);
        }

        private void SpecialCharactersList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.InsertSelectedSpecialCharacter();
        }

        private void InsertSelectedSpecialCharacter()
        {
            if (!(this.DataContext is InsertSymbolViewModel viewModel))
            {
                return;
            }

            if (!(this.xSpecialCharactersList.SelectedItem is SpecialCharacterItem selectedItem))
            {
                return;
            }

            // The command's CanExecute only accepts SpecialCharacterItem instances, so this check
            // mirrors the type test above.
            if (viewModel.InsertSpecialCharacterCommand.CanExecute(selectedItem))
            {
                viewModel.InsertSpecialCharacterCommand.Execute(selectedItem);
            }
        }
    }
}
