/*
 * Pattern type with fore and back colours. Extending IBaseViewModel means implementers also need
 * Initialize and Shutdown.
 */
using ExcelLibInterop;
using System.Windows.Media;
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface IPatternFormat : IBaseViewModel
    {
        EPatternType Type { get; set; }
        Color ForeColor { get; set; }
        Color BackColor { get; set; }
    }
}
