/*
 * Hovering a style entry previews that style through the ChartEditorViewModel in the data context,
 * using the entry's StyleId, and a mouse leave cancels previews.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TextEditing;

namespace MiraLor.Context
{
    public partial class ChartStylesControl : UserControl
    {
        public ChartStylesControl()
        {            
            InitializeComponent();
        }

        private void OnStyleEntryMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                if (this.DataContext is TextEditing.ChartEditorViewModel chartViewModel)
                {
                    // Elements not bound to a ChartStylesItem produce no preview.
                    if (frameworkElement.DataContext is TextEditing.ChartStylesItem chartStyleEntry)
                        chartViewModel.PreviewChartStyle(chartStyleEntry.StyleId);                      
                }
            }
        }

        private void OnStyleEntryMouseLeave(object sender, MouseEventArgs e)
        {
            // Does nothing when the data context is not a ChartEditorViewModel.
            if (this.DataContext is TextEditing.ChartEditorViewModel chartViewModel)
                chartViewModel.CancelPreviews();
        }
    }
}
