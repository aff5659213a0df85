/*
 * Hovering a layout entry asks the ChartEditorViewModel in the data context to preview that layout
 * by its index, and leaving the control cancels any previews. Both handlers do nothing unless the
 * control's data context is a ChartEditorViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TextEditing;
using uc = QuareFen.Wpf.Controls;

namespace MiraLor.Context
{
    public partial class ChartLayoutsControl : UserControl
    {
        public ChartLayoutsControl()
        {            
            InitializeComponent();
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (this.DataContext is TextEditing.ChartEditorViewModel chartViewModel)
                chartViewModel.CancelPreviews();
        }

        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                if (this.DataContext is TextEditing.ChartEditorViewModel chartViewModel)
                {
                    // Elements whose data context is not a PredefinedChartLayoutItem produce no
                    // preview.
                    if (frameworkElement.DataContext is TextEditing.PredefinedChartLayoutItem chartLayout)
                        chartViewModel.PreviewChartLayout(chartLayout.Index);                        
                }
            }            
        }
    }
}
