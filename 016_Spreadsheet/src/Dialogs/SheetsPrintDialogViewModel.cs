/*
 * Sheets print dialog view model; it only hands the print view model factory to its base.
 */
using System;
using MiraLor;

namespace Spreadsheet.Dialogs
{
    public class SheetsPrintDialogViewModel : PrintDialogViewModelBase
    {
        public SheetsPrintDialogViewModel(Func<FileMenuPrintViewModel> printViewModelFactory) : base(printViewModelFactory)
        {
        }
    }
}
