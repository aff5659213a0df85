/*
 * Formula box view model: editable FormulaText, a read-only in-place-edit flag, and cancel/apply
 * editing calls.
 */
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface IFormulaBoxViewModel : IBaseViewModel
    {
        string FormulaText { get; set; }
        bool InPlaceEditVisible { get; }

        void CancelEditing();
        void ApplyEditing();
    }
}
