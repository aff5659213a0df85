/*
 * Groups six border lines, four edges plus two diagonals, each an IBorderFormat, under change
 * notification.
 */
using System.ComponentModel;
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface IBordersFormat : INotifyPropertyChanged
    {
        IBorderFormat Left { get; set; }
        IBorderFormat Right { get; set; }
        IBorderFormat Top { get; set; }
        IBorderFormat Bottom { get; set; }
        IBorderFormat DiagonalLeft { get; set; }
        IBorderFormat DiagonalRight { get; set; }
    }
}
