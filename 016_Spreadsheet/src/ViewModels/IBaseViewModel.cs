/*
 * View-model contract: change notification plus Initialize and Shutdown, both handed the parent
 * ExcelViewModel.
 */
using System.ComponentModel;
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface IBaseViewModel : INotifyPropertyChanged
    {
        void Initialize(ExcelViewModel parent);
        void Shutdown(ExcelViewModel parent);
    }
}
