using CommunityToolkit.Mvvm.ComponentModel;
using ExcelLibInterop;
using MiraLor;
using MiraLor.Commands;
using OfficeSuite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// A scope option in the Data Issues scope picker.
    /// </summary>
    public sealed class DataIssuesScope
    {
        /// <summary>
        /// The one workbook-wide entry, present in every scope list.
        /// </summary>
        public static readonly DataIssuesScope Workbook = new(-1, string.Empty, position: 1);

        /// <summary>
        /// position is 1-based. The workbook entry takes 1, so worksheets start at 2.
        /// </summary>
        internal DataIssuesScope(int sheetIndex, string sheetName, int position)
        {
            SheetIndex = sheetIndex;
            SheetName = sheetName;
            AutomationId = "ScopeItem" + position;
        }

        /// <summary>
        /// UI Automation id of the list item ("ScopeItem1", "ScopeItem2", ...) for the workbook entry and the worksheets in order.
        /// </summary>
        public string AutomationId { get; }

        /// <summary>
        /// The sheet index the scope acts on; negative for the workbook entry.
        /// </summary>
        public int SheetIndex { get; }

        /// <summary>
        /// The worksheet name; empty for the workbook entry.
        /// </summary>
        public string SheetName { get; }

        /// <summary>
        /// Whether this is the workbook-wide entry.
        /// </summary>
        public bool IsWorkbook => SheetIndex < 0;
    }

    /// <summary>
    /// Backs the modal Data Issues dialog: fixing or ignoring all error checks of the workbook or of one worksheet.
    /// </summary>
    public partial class DataIssuesViewModel : ObservableObject
    {
        /// <summary>
        /// <c>null</c> when there is no error to act on, in which case the dialog opens no scopes.
        /// </summary>
        internal static DataIssuesViewModel CreateOrNull()
        {
            var scopes = ExcelLib.GetSheetsWithErrorChecks();
            if (scopes.Count == 0)
            {
                return null;
            }

            var scopeList = new List<DataIssuesScope> { DataIssuesScope.Workbook };
            // The i-th sheet with error checks gets position i + 2, so the first one is
            // "ScopeItem2".
            scopeList.AddRange(scopes.Select((index, i) => new DataIssuesScope(index, ExcelLib.GetSheetInfo(index).Name, i + 2)));

            return new DataIssuesViewModel(scopeList);
        }

        private DataIssuesViewModel(IReadOnlyList<DataIssuesScope> scopes)
        {
            Scopes = scopes;
            int active = ExcelLib.ActiveSheet;
            // If the active sheet has no error checks it is not in the list, and the workbook
            // entry is selected instead.
            SelectedScope = scopes.FirstOrDefault(scope => scope.SheetIndex == active) ?? scopes[0];
        }

        public event EventHandler Done;


        /// <summary>
        /// The scopes the dialog offers: the workbook entry, then each worksheet with error checks.
        /// </summary>
        public IReadOnlyList<DataIssuesScope> Scopes { get; }

        /// <summary>
        /// Which scope the actions act on; defaults to the active sheet.
        /// </summary>
        [ObservableProperty]
        public partial DataIssuesScope SelectedScope { get; set; }

        partial void OnSelectedScopeChanged(DataIssuesScope value)
        {
            // Runs whenever the generated setter changes SelectedScope, including from the
            // constructor, so CanFixAll is set before the dialog shows. The workbook entry passes
            // its negative index.
            CanFixAll = value != null && ExcelLib.GetFixableErrorChecks(value.SheetIndex) != 0;
        }

        /// <summary>
        /// Whether the selected scope has errors that can be fixed.
        /// </summary>
        [ObservableProperty]
        public partial bool CanFixAll { get; private set; }

        [EditCommand(Factory = "ViewModelsFactory.EditCommandFactory()")]
        private void FixAll()
        {
            // Rechecks CanFixAll so that no fix runs on a scope with nothing fixable.
            if (!CanFixAll)
            {
                return;
            }

            // Switches to the affected sheet before changing it. The workbook scope and an already
            // active sheet stay where they are.
            ShowSelectedSheet();
            ExcelLib.FixErrorChecks(SelectedScope.SheetIndex, ExcelSharedSettings.ErrorChecking.Kinds());
            Finish();
        }

        [EditCommand(Factory = "ViewModelsFactory.EditCommandFactory()")]
        private void IgnoreAll()
        {
            ShowSelectedSheet();
            ExcelLib.IgnoreErrors(SelectedScope.SheetIndex, ExcelSharedSettings.ErrorChecking.Kinds());
            Finish();
        }

        private void ShowSelectedSheet()
        {
            if (SelectedScope.IsWorkbook || SelectedScope.SheetIndex == ExcelLib.ActiveSheet)
            {
                return;
            }

            // SheetsViewModel selects by visual position, which is not the sheet index, so the
            // index is converted.
            ViewModelsFactory.SheetsViewModel.SelectedSheet = ExcelLib.GetVisualIndexForSheet(SelectedScope.SheetIndex);
        }

        /// <summary>
        /// The document's issues are refreshed before Done is raised, so listeners see the updated
        /// state.
        /// </summary>
        private void Finish()
        {
            ViewModelsFactory.DocumentViewModelOrNull?.RefreshDataIssues();
            Done?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Built on first access and kept in the backing field afterwards.
        /// </summary>
        public ICommand FixAllCommand => field ??= ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(_ => FixAll()));

        public ICommand IgnoreAllCommand => field ??= ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(_ => IgnoreAll()));
    }
}
