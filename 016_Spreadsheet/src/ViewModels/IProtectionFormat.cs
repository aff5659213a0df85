/*
 * Two change-notifying flags: whether something is locked and whether its formula is hidden.
 */
using System.ComponentModel;
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface IProtectionFormat : INotifyPropertyChanged
    {
        bool Locked { get; set; }
        bool FormulaHidden { get; set; }
    }
}
