/*
 * Drop-down that previews colour schemes on hover. Entering an element bound to a ChartColorScheme
 * asks the ChartEditorViewModel in the data context to preview that scheme by its Id, and a mouse
 * leave cancels previews. BlockClose marks mouse-button events handled so they go no further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Context
{
    public partial class ChartStylesDropDownControl : UserControl
    {
        public ChartStylesDropDownControl()
        {            
            InitializeComponent();
        }

        private void BlockClose(object sender, MouseButtonEventArgs e)
        {
			e.Handled = true;
		}

        private void FrameworkElement_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                if (this.DataContext is TextEditing.ChartEditorViewModel chartViewModel)
                {
                    if (frameworkElement.DataContext is TextEditing.ChartColorScheme chartStyleEntry)
                        chartViewModel.PreviewChartColorScheme(chartStyleEntry.Id);
                }
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Without a ChartEditorViewModel as the data context, leaving does nothing.
            if (this.DataContext is TextEditing.ChartEditorViewModel chartViewModel)
                chartViewModel.CancelPreviews();
        }
    }
}
