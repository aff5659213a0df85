/*
 * Previews chart color schemes on hover. Entering an element raises a global preview request that
 * carries the hovered scheme's Id as the color index, and leaving raises a global cancel event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for FormatChartSidebarControl.xaml
    /// </summary>
    public partial class FormatChartSidebarControl
    {
        public FormatChartSidebarControl()
        {
            InitializeComponent();
        }

        private void FrameworkElement_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hovered element's DataContext is read as a ColorScheme to supply the index.
            var colorScheme = (sender as FrameworkElement).DataContext as ColorScheme;
            GlobalControlEvents.OnChartPreviewRequested(this, new ChartPreviewEventArgs { ColorIndex = colorScheme.Id });
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            GlobalControlEvents.OnChartPreviewCanceled(this, EventArgs.Empty);
        }
    }
}
