using System.Threading.Tasks;
using System.Windows;
using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The find and replace dialog's model (104's find and replace model), ViewModelsFactory hands out the one instance:
    /// its text, replacement and flags, and where it searches, the active sheet or the workbook, in the cells' formulas
    /// or their values; the engine finds and replaces (its adapter). Replace All tells how many cells it replaced.
    /// </summary>
    public class FindAndReplaceDialogViewModel : ReplaceControlViewModel
    {
        public FindAndReplaceDialogViewModel() : this(new SheetsFindAdapter())
        {
        }

        private FindAndReplaceDialogViewModel(SheetsFindAdapter adapter) : base(adapter)
        {
            adapter.Owner = this;
            PropertyChanged += (sender, e) => adapter.OnOwnerChanged(e.PropertyName);
        }

        /// <summary>The places searched: 0 the active sheet, 1 the workbook.</summary>
        public int SearchWithin { get; set; }

        /// <summary>What is searched: 0 the cells' formulas, 1 their values.</summary>
        public int LookIn { get; set; }

        /// <summary>The engine's find and replace, with the dialog's text and options.</summary>
        private class SheetsFindAdapter : IReplaceControlAdapter
        {
            internal FindAndReplaceDialogViewModel Owner;

            public event CanFindChanged CanFindChanged;

            public event CanReplaceChanged CanReplaceChanged;

            public bool CanFind => !string.IsNullOrEmpty(Owner?.FindText);

            public bool CanReplace => ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true;

            internal void OnOwnerChanged(string propertyName)
            {
                if (propertyName == nameof(FindText))
                {
                    CanFindChanged?.Invoke();
                    CanReplaceChanged?.Invoke();
                }
            }

            public Task FindNext() => Find(false);

            public Task FindPrev() => Find(true);

            public void CancelFind()
            {
            }

            private Task Find(bool backward)
            {
                ExcelLib.FindNext(Owner.FindText, Owner.FlagCaseSensitive, Owner.FlagMatchWholeWords, Owner.FlagSearchInSelection, Owner.SearchWithin == 1, Owner.LookIn == 1, backward);
                return Task.CompletedTask;
            }

            public Task ReplaceNext()
            {
                ExcelLib.ReplaceNext(Owner.FindText, Owner.ReplaceText ?? string.Empty, Owner.FlagCaseSensitive, Owner.FlagMatchWholeWords, Owner.SearchWithin == 1);
                return Task.CompletedTask;
            }

            public Task ReplaceAll()
            {
                int replaced = ExcelLib.ReplaceAll(Owner.FindText, Owner.ReplaceText ?? string.Empty, Owner.FlagCaseSensitive, Owner.FlagMatchWholeWords, Owner.FlagSearchInSelection, Owner.SearchWithin == 1);
                string message = replaced > 0 ? string.Format(OfficeStrings.SheetsNumberOfrReplacements, replaced) : OfficeStrings.SheetsDidntReplaceAnything;
                GaldeTix.Show(Application.Current?.MainWindow, message, InternationalStrings.SheetsApplicationName, GaldeTixButton.OK, GaldeTixImage.Information);
                return Task.CompletedTask;
            }
        }
    }
}
