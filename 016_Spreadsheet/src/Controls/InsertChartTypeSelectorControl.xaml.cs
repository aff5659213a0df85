/*
 * Lets the user pick a chart type from list boxes whose item text blocks carry a
 * ChartTypeDescription in their Tag. Hovering an item raises a chart preview request, and leaving
 * the list raises a preview cancel. Clicking an item first cancels all previews and then queues
 * ApplyCommand with the item's Tag on the dispatcher. The list boxes scroll their selected item,
 * or else their first item, into view when loaded and whenever the selection changes.
 */
using ExcelLibInterop;
using MiraLor;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Preview;
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Spreadsheet.Controls
{
    public partial class InsertChartTypeSelectorControl : UserControl
    {
        public static readonly DependencyProperty ApplyCommandProperty =
            DependencyProperty.Register(
                name: nameof(ApplyCommand),
                    propertyType: typeof(ICommand),
                    ownerType: typeof(InsertChartTypeSelectorControl));

        public static readonly DependencyProperty StaysOpenOnClickProperty =
            DependencyProperty.Register(
                name: nameof(StaysOpenOnClick),
                    propertyType: typeof(bool),
                    ownerType: typeof(InsertChartTypeSelectorControl));

        /// <summary>
		/// ApplyCommand dependency property.
		/// Execute a command when an item from InsertChartTypeSelectorControl clicked.
		/// </summary>
        public ICommand ApplyCommand
        {
            get { return (ICommand)GetValue(ApplyCommandProperty); }
            set { SetValue(ApplyCommandProperty, value); }
        }

        /// <summary>
        /// Indicates if the containing control should be closed when item selected.
        /// </summary>
        public bool StaysOpenOnClick
        {
            get { return (bool)GetValue(StaysOpenOnClickProperty); }
            set { SetValue(StaysOpenOnClickProperty, value); }
        }

        public InsertChartTypeSelectorControl()
        {
            InitializeComponent();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // All running previews are cancelled before the command is applied, so no preview
            // state is left when the real chart is inserted.
            ExcelLib.CancelCurrentPreviewCommand();
            ShapesPreviewManager.CancelAll();
            GlobalControlEvents.OnChartPreviewCanceled(this, EventArgs.Empty);

            TextBlock image = sender as TextBlock;
            Dispatcher disp = Application.Current.Dispatcher;

            if (ApplyCommand.CanExecute(image.Tag))
            {
                // BeginInvoke defers the command until the current mouse-up handling has finished,
                // instead of running it inside this handler.
                disp.BeginInvoke(DispatcherPriority.Normal, (Action)(() => ApplyCommand.Execute(image.Tag)));
            }

            // When StaysOpenOnClick is true, the mouse-up is marked handled so ancestor handlers
            // no longer receive it. When it is false, the event keeps bubbling.
            e.Handled = StaysOpenOnClick;
        }

        private void ScrollChartTypes(ListBox lb)
        {
            if (lb != null)
            {
                ItemContainerGenerator icg = lb.ItemContainerGenerator;
                object SelectedItem = lb.SelectedItem;

                // With nothing selected, the first item is used, so a new list still scrolls to
                // its start.
                if (SelectedItem == null && lb.Items != null && lb.Items.Count > 0)
                {
                    SelectedItem = lb.Items[0];
                }

                // ContainerFromItem gives null when no container has been generated for the item,
                // and the scroll is then skipped.
                var listBoxItem = (ListBoxItem)icg.ContainerFromItem(SelectedItem);

                if (listBoxItem != null)
                {
                    listBoxItem.BringIntoView();
                    // UpdateLayout forces a layout pass right away so the scroll from
                    // BringIntoView takes effect now.
                    lb.UpdateLayout();
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ScrollChartTypes(sender as ListBox);
        }

        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ListBox).GetBindingExpression(ListBox.SelectedItemProperty)!.UpdateTarget();

            ScrollChartTypes(sender as ListBox);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // In automation test mode, a custom peer is returned in place of the default one.
            if (AppConfiguration.AutomationTestModeEnabled)
            {
                return new ScrollViewerConainerAutomationPeer(this);
            }

            return base.OnCreateAutomationPeer();
        }

        private void ClickArea_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hovered text block's Tag must hold a ChartTypeDescription, and its ChartType is
            // what gets previewed.
            var description = ((sender as TextBlock).Tag as ChartTypeDescription);

            GlobalControlEvents.OnChartPreviewRequested(this, new ChartPreviewEventArgs
            {
                ChartType = description.ChartType
            });
        }

        private void lb_MouseLeave(object sender, MouseEventArgs e)
        {
            GlobalControlEvents.OnChartPreviewCanceled(this, EventArgs.Empty);
            // The event is left unhandled so other MouseLeave handlers still receive it.
            e.Handled = false;
        }
    }
}
