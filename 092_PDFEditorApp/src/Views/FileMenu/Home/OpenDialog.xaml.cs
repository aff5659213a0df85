/*
 * Provides the window behind the open-file dialog and adapts it to the dialog service's
 * IDialogWindow interface. Its only logic keeps the submenu list from staying on certain options:
 * choosing one of the cloud or browse options snaps the selection back to the last ordinary item,
 * while choosing anything else records that item's index. Disabling the window hides it. Each
 * IDialogWindow member is an explicit implementation that forwards to the matching Window event,
 * property or method.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace PDFEditorApp.Views.FileMenu.Home
{
    /// <summary>
    /// Interaction logic for OpenDialog.xaml
    /// </summary>
    public partial class OpenDialog : MiraLor.TileWindow, IDialogWindow
    {
        /// <summary>
        /// Index of the last selected item that was not one of the restore-triggering options; -1
        /// until such an item is chosen.
        /// </summary>
        private int _lastSelectedIndex;
        public OpenDialog()
        {
            InitializeComponent();
            _lastSelectedIndex = -1;
        }

        private void RadListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex raises SelectionChanged again. The item at the restored index
            // was not one of the listed types when it was recorded, so that second pass records
            // the same index. With nothing recorded yet, the -1 clears the selection.
            if (ShouldRestoreLastSelectedIndex())
            {
                if (xRadListBoxSubMenu.Items.Count > 0)
                {
                    xRadListBoxSubMenu.SelectedIndex = _lastSelectedIndex;
                }
            }
            else
            {
                _lastSelectedIndex = xRadListBoxSubMenu.SelectedIndex;
            }
        }

        /// <summary>
        /// True when the selected item is any of the seven listed option view models; a null
        /// selection returns false and so records index -1.
        /// </summary>
        private bool ShouldRestoreLastSelectedIndex()
        {
            object selectedItem = xRadListBoxSubMenu.SelectedItem;
			if (selectedItem is OneDriveOptionViewModel
                || selectedItem is DropboxOptionViewModel
                || selectedItem is DirectoryBrowseOptionViewModel
                || selectedItem is BoxDriveOptionViewModel
                || selectedItem is YandexDiskOptionViewModel
                || selectedItem is GoogleDriveOpitonViewModel
                || selectedItem is MyWorkDriveOptionViewModel)
			{
				return true;
			}
            return false;
        }

        private void TileWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hides the window instead of closing it, so it can be shown again later.
            if((bool)e.NewValue == false)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Explicit implementation, so these events are reached only through an IDialogWindow
        /// reference, and they forward straight to the window's own events.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add
            {
                this.Loaded += value;
            }
            remove
            {
                this.Loaded -= value;
            }
        }
        event EventHandler IDialogWindow.Closed
        {
            add
            {
                this.Closed += value;
            }
            remove
            {
                this.Closed -= value;
            }
        }
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add
            {
                this.Closing += value;
            }
            remove
            {
                this.Closing -= value;
            }
        }

        object IDialogWindow.Content { get => this.Content; set => this.Content = value; }
        Window IDialogWindow.Owner { get => this.Owner; set => this.Owner = value; }
        object IDialogWindow.DataContext { get => this.DataContext; set => this.DataContext = value; }
        Style IDialogWindow.Style { get => this.Style; set => this.Style = value; }

        void IDialogWindow.Close()
        {
            this.Close();
        }

        void IDialogWindow.Show()
        {
            this.Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
