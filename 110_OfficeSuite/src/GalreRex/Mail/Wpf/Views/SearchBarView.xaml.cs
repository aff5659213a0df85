/*
 * Lets the main window's FocusSearch composite command move keyboard focus into the search text
 * box. A relay command created in the constructor is registered with that composite when the view
 * loads. It is unregistered again in Cleanup. Both steps check membership first, so repeated loads
 * or cleanups neither add nor remove it twice.
 */
namespace GalreRex.Mail.Wpf.Views
{
    using GalaSoft.MvvmLight.Command;

    using GalreRex.Mail.Wpf.Commands;
    using GalreRex.Mail.Wpf.Controls;
    using GalreRex.Mail.Wpf.Core;
    using GalreRex.Resources.Strings;

    using System;
    using System.Windows;
    using System.Windows.Input;

    using Binds = GalreRex.Resources.Binds;

    public partial class SearchBarView : UserControlBase
    {
        /// <summary>
        /// Kept so that Cleanup unregisters from the same command set that was found on load. It
        /// stays null if the view never loaded or no commands were returned, in which case Cleanup
        /// does nothing.
        /// </summary>
        private IMainWindowCommands mainWindowCommands;
        private RelayCommand focusSearchCommand;

        public SearchBarView()
        {
            InitializeComponent();
            this.focusSearchCommand = new RelayCommand(this.OnFocusSearch);
        }

        private void OnFocusSearch()
        {
            this.SearchTextBox.Focus();
        }

        private void SearchBarView_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            if (this.mainWindowCommands != null)
            {
                // Loaded can fire more than once when a WPF element is re-attached to the tree.
                // This check keeps a single registration.
                if (!this.mainWindowCommands.FocusSearch.RegisteredCommands.Contains(this.focusSearchCommand))
                {
                    this.mainWindowCommands?.FocusSearch.RegisterCommand(this.focusSearchCommand);
                }
            }
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            if (this.mainWindowCommands != null)
            {
                if (this.mainWindowCommands.FocusSearch.RegisteredCommands.Contains(this.focusSearchCommand))
                {
                    this.mainWindowCommands.FocusSearch.UnregisterCommand(this.focusSearchCommand);
                }
            }
        }

        private void Search_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Do not let changing the combobox data context.
            // When selecting item in the combobox, it will search when left mouse button is up.
            e.Handled = true;
        }
    }
}
