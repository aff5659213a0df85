/*
 * Extends a ListBox so the EditableTextBlock inside an item can be switched into and out of edit
 * mode from the keyboard. F2 starts editing the selected item and Enter stops it. Both go through
 * SetContainerEditModeAsync, which first scrolls the item into view and then finds the first
 * EditableTextBlock in its container. The currentlyEditedItem field holds the item being edited.
 * It is set when editing starts and cleared when the text block raises its commit or cancel routed
 * event, and OnEditCompleted then scrolls back to that item.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen;
using OfficeSuite.Controls.Wpf;

namespace OfficeSuite.Controls.Wpf.ListBoxWithEditableItems
{
    public class ListBoxWithEditableItems : ListBox
    {
        /// <summary>
        /// Null whenever no edit is in progress; StopEdit relies on this to ignore Enter when
        /// nothing is being edited.
        /// </summary>
        private object currentlyEditedItem;

        public ListBoxWithEditableItems()
        {
            KeyDown += ListBoxWithEditableItems_OnKeyDown;
            // Registered as handlers for routed events, so the list receives commit and cancel
            // events raised by EditableTextBlock instances anywhere inside its items.
            AddHandler(EditableTextBlock.EditCanceledEvent, new System.Windows.RoutedEventHandler(OnEditCancelled));
            AddHandler(EditableTextBlock.EditCommittedEvent, new System.Windows.RoutedEventHandler(OnEditCommitted));
        }

        private void OnEditCommitted(object sender, System.Windows.RoutedEventArgs e)
        {
            OnEditCompleted();
        }

        private void OnEditCancelled(object sender, System.Windows.RoutedEventArgs e)
        {
            OnEditCompleted();
        }

        protected virtual void OnEditCompleted()
        {
            this.ScrollIntoViewAsync(currentlyEditedItem).Forget(ErrorHandler.DoNothing);
            currentlyEditedItem = null;
        }

        private void ListBoxWithEditableItems_OnKeyDown(object sender, KeyEventArgs e)
        {
            // F2 is always marked handled, even when nothing is selected; StartEditAsync then
            // returns early on the null item.
            if (e.Key == Key.F2)
            {
                StartEdit(this.SelectedItem);
                e.Handled = true;
                return;
            }

            // Enter is marked handled whether or not an edit is active, so it never reaches other
            // handlers while focus is inside the list.
            if (e.Key == Key.Enter)
            {
                StopEdit();
                e.Handled = true;
            }
        }

        protected override void ClearContainerForItemOverride(System.Windows.DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            // A container that is cleared while still in edit mode is switched out of it, so that
            // a reused container does not open in edit mode for another item.
            var editableTextBlock = GetEditableTextBlock(element);
            if (editableTextBlock?.IsInEditMode == true)
            {
                editableTextBlock.IsInEditMode = false;
            }
        }

        public void StartEdit(object item)
        {
            StartEditAsync(item).Forget(ErrorHandler.DoNothing);
        }

        public void StopEdit()
        {
            if (currentlyEditedItem != null)
            {
                SetContainerEditModeAsync(currentlyEditedItem, false).Forget(ErrorHandler.DoNothing);
            }
        }

        private async Task StartEditAsync(object item)
        {
            if (item == null)
            {
                return;
            }

            currentlyEditedItem = item;
            await SetContainerEditModeAsync(item, true);
        }

        private async Task SetContainerEditModeAsync(object item, bool setInEditMode)
        {
            // Scrolling first brings the item's container into being when it is off-screen, so
            // that ContainerFromItem can find it. The scroll targets currentlyEditedItem, which is
            // the same item in both callers.
            await this.ScrollIntoViewAsync(currentlyEditedItem);

            var itemContainer = this.ItemContainerGenerator.ContainerFromItem(item);
            EditableTextBlock editableTextBlock = GetEditableTextBlock(itemContainer);
            if (editableTextBlock != null)
            {
                editableTextBlock.IsInEditMode = setInEditMode;
            }
        }

        private EditableTextBlock GetEditableTextBlock(System.Windows.DependencyObject element)
        {
            // Takes the first EditableTextBlock in the container's visual tree; an item template
            // with several such blocks only ever has that first one toggled.
            return element.FindVisualChildren<EditableTextBlock>().FirstOrDefault();
        }
    }
}
