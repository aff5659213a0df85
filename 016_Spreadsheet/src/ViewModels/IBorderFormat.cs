/*
 * Describes one border line by style, weight and colour, with change notification. Set and IsSame
 * each accept another IBorderFormat or an interop Border.
 */
using ExcelLibInterop;
using System.ComponentModel;
using System.Windows.Media;
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface IBorderFormat : INotifyPropertyChanged
    {
        EBorderStyle Style { get; set; }
        EBorderWeight Weight { get; set; }
        Color Color { get; set; }

        void Set(IBorderFormat data);
        void Set(Border data);

        bool IsSame(IBorderFormat other);
        bool IsSame(Border other);
    }
}
