/*
 * Holds one colour scheme's six accent colours and its Id, and exposes commands that start a chart
 * colour preview with this Id as the colour index or end the preview, both through global events.
 * Each read of either command property builds a new command object.
 */
using MiraLor;
using Spreadsheet.EventSources;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class ColorScheme
    {
        /// <summary>
        /// Sent as ColorIndex in the preview request, so it must be the value the chart preview
        /// expects for this scheme.
        /// </summary>
        public UInt32 Id;
        public Color Accent1 { get; set; }
        public Color Accent2 { get; set; }
        public Color Accent3 { get; set; }
        public Color Accent4 { get; set; }
        public Color Accent5 { get; set; }
        public Color Accent6 { get; set; }

        public ICommand PreviewCommand
        {
            get
            {
                return new DelegateCommand(
                    (arg) =>
                    {
                        GlobalControlEvents.OnChartPreviewRequested(this,
                            new ChartPreviewEventArgs
                            {
                                ColorIndex = Id
                            });
                    });
            }
        }

        public ICommand EndPreviewCommand
        {
            get
            {
                return new DelegateCommand(
                    (arg) =>
                    {
                        GlobalControlEvents.OnChartPreviewCanceled(this, EventArgs.Empty);
                    });
            }
        }
    }
}
