/*
 * Code-behind for a user control that drives chart previews. Hovering an element whose DataContext
 * is a ColorScheme raises a global preview request carrying that scheme's Id, and leaving raises a
 * preview cancel. Two further handlers swallow mouse clicks and the Escape key so they stop
 * routing.
 */
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet
{
	/// <summary>
	/// Interaction logic for ExcelChartControl.xaml
	/// </summary>
	public partial class ExcelChartControl : UserControl
    {
        public ExcelChartControl()
        {
            InitializeComponent();

            this.Initialize();
        }

        public void Initialize()
        {
        }
        
        public void Shutdown()
        {
        }

        private void FrameworkElement_MouseEnter(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            // Both casts assume the handler is attached only to FrameworkElements bound to a
            // ColorScheme; any other sender or DataContext leaves a null here.
            var colorScheme = element.DataContext as ColorScheme;
            GlobalControlEvents.OnChartPreviewRequested(this, new ChartPreviewEventArgs() { ColorIndex = colorScheme.Id });
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            GlobalControlEvents.OnChartPreviewCanceled(this, EventArgs.Empty);

        }

        private void BlockClose(object sender, MouseButtonEventArgs e)
        {
            // Marking the button event handled stops it from routing on to parent elements.
            e.Handled = true;
        }

        private void BlockEsc(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
            {
                e.Handled = true;
            }
        }

    }
}
