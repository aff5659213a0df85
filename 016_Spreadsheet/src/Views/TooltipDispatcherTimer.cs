using System.Windows;
using System.Windows.Threading;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The delay before the sheet view shows a hyperlink's tooltip: it carries the text to show and the point, in the
    /// view's coordinates, where the tooltip opens when the timer ticks.
    /// </summary>
    internal class TooltipDispatcherTimer : DispatcherTimer
    {
        public Point HyperlinkPoint { get; set; }

        public string TooltipText { get; set; }
    }
}
