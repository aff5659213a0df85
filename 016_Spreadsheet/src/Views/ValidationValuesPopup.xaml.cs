/*
 * Popup listing validation values in a list box, with wrap-around navigation and mouse selection.
 * SetItems fills the list and selects the first item; MoveCurrentToNext and MoveCurrentToPrevious
 * step the selection and scroll it into view. A pick needs both press and release on an item: the
 * press sets a flag, and the release closes the popup, raises ValidationValueSelected with the
 * clicked item, and clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    public partial class ValidationValuesPopup : Popup
    {
        /// <summary>
        /// Set by a press on an item, so a release that was not preceded by such a press is
        /// ignored.
        /// </summary>
        bool _closePopupAndSendSelectedItem = false;

        public ValidationValuesPopup()
        {
            InitializeComponent();
        }

        internal event EventHandler<ValidationValueSelectedEventArgs> ValidationValueSelected;

        internal ValidationInplaceListItem SelectedItem => lb.SelectedItem as ValidationInplaceListItem;

        internal double PopupMinWidth
        {
            get { return lb.MinWidth; }
            set { lb.MinWidth = value; }
        }

        internal double PopupMaxWidth
        {
            get { return lb.MaxWidth; }
            set { lb.MaxWidth = value; }
        }

        internal void SetItems(IReadOnlyList<ValidationInplaceListItem> items)
        {
            lb.ItemsSource = items;
            if (items.Count > 0)
                lb.SelectedIndex = 0;
        }

        internal void MoveCurrentToNext()
        {
            if (lb.Items.Count == 0)
                return;
            // Wraps from the last item to index 0; with nothing selected (-1) it also lands on 0.
            lb.SelectedIndex = (lb.SelectedIndex + 1) < lb.Items.Count ? lb.SelectedIndex + 1 : 0;
            lb.ScrollIntoView(lb.SelectedItem);
        }

        internal void MoveCurrentToPrevious()
        {
            if (lb.Items.Count == 0)
                return;
            // Wraps from the first item, or from no selection, to the last item.
            lb.SelectedIndex = lb.SelectedIndex > 0 ? lb.SelectedIndex - 1 : lb.Items.Count - 1;
            lb.ScrollIntoView(lb.SelectedItem);
        }

        void Item_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _closePopupAndSendSelectedItem = true;
            e.Handled = true;
        }

        void Item_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(!_closePopupAndSendSelectedItem)
                return;
            IsOpen = false;
            // The reported item comes from the clicked element's DataContext rather than from the
            // list box selection.
            ValidationValueSelected?.Invoke(this, new ValidationValueSelectedEventArgs((sender as FrameworkElement)?.DataContext as ValidationInplaceListItem));
            _closePopupAndSendSelectedItem = false;
            e.Handled = true;
        }
    }

    class ValidationValueSelectedEventArgs : EventArgs
    {
        internal ValidationValueSelectedEventArgs(ValidationInplaceListItem item)
        {
            Item = item;
        }

        internal ValidationInplaceListItem Item { get; }
    }
}
