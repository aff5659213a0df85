using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using MiraLor;
using QuareFen.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.Services;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The workbook's sheets: AllSheetNames holds every sheet in the engine's order, hidden ones included; SheetNames
    /// holds a tab for each visible one, and SelectedSheet is the active sheet's position among those tabs. Both follow
    /// the engine's sheet events. Its commands insert, delete, duplicate, hide, show, rename, move and copy sheets, go
    /// from sheet to sheet, and open the developer's side bars.
    /// </summary>
    public class SheetsViewModel : ISheetsViewModel
    {
        /// <summary>The engine's index of the sheet behind each tab of SheetNames.</summary>
        private readonly List<int> tabSheets = new List<int>();
        private int selectedSheet = -1;

        public SheetsViewModel()
        {
            GlobalControlEvents.DocumentLoaded += OnSheetsChanged;
            GlobalControlEvents.SheetInserted += (sender, e) => Reload();
            GlobalControlEvents.SheetDeleted += (sender, e) => Reload();
            GlobalControlEvents.SheetRenamed += (sender, e) => Reload();
            GlobalControlEvents.SheetsChanged += OnSheetsChanged;
            GlobalControlEvents.ActiveSheetChanged += (sender, e) => UpdateSelectedSheet();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public List<string> AllSheetNames { get; } = new List<string>();

        public ObservableCollection<SheetTabItem> SheetNames { get; } = new ObservableCollection<SheetTabItem>();

        /// <summary>Selecting a tab makes its sheet the engine's active one; -1 when no tab is selected.</summary>
        public int SelectedSheet
        {
            get => selectedSheet;
            set
            {
                if (selectedSheet != value)
                {
                    selectedSheet = value;
                    if (value >= 0 && value < tabSheets.Count && ExcelLib.ActiveSheet != tabSheets[value])
                    {
                        ExcelLib.ActiveSheet = tabSheets[value];
                    }

                    OnPropertyChanged(nameof(SelectedSheet));
                    OnPropertyChanged(nameof(SelectedSheetItem));
                    OnPropertyChanged(nameof(SelectedSheetTabItem));
                }
            }
        }

        public SheetTabItem SelectedSheetItem => selectedSheet >= 0 && selectedSheet < SheetNames.Count ? SheetNames[selectedSheet] : null;

        /// <summary>The sheet tabs' names as the tab strip (SheetsSelector) binds them: the tabs of SheetNames.</summary>
        public ObservableCollection<SheetTabItem> SheetTabItems => SheetNames;

        /// <summary>The tab strip's selected tab, which is SelectedSheet's.</summary>
        public SheetTabItem SelectedSheetTabItem
        {
            get => SelectedSheetItem;
            set => SelectedSheet = SheetNames.IndexOf(value);
        }

        /// <summary>The tab strip's add button inserts a sheet (the spreadsheet's AddSheet command).</summary>
        public ICommand AddSheetCommand => ExcelApp.ExcelCommands.AddSheet;

        /// <summary>Reads the sheets from the engine again and selects the tab of its active sheet.</summary>
        public void Reload()
        {
            AllSheetNames.Clear();
            tabSheets.Clear();
            SheetNames.Clear();
            List<SheetInfo> sheets = ExcelLib.GetSheetInfos();
            for (int i = 0; i < sheets.Count; i++)
            {
                AllSheetNames.Add(sheets[i].Name);
                if (!ExcelLib.IsSheetHidden(i))
                {
                    tabSheets.Add(i);
                    SheetNames.Add(new SheetTabItem { Name = sheets[i].Name, Color = Colors.Transparent });
                }
            }

            selectedSheet = -1;
            UpdateSelectedSheet();
        }

        /// <summary>Selects the tab of the engine's active sheet.</summary>
        /// <summary>Selects the tab of the sheet with the given name; nothing changes when no tab has it.</summary>
        public void ChangeSelectedSheet(string sheetName)
        {
            for (int i = 0; i < SheetNames.Count; i++)
            {
                if (SheetNames[i].Name == sheetName)
                {
                    SelectedSheet = i;
                    return;
                }
            }
        }

        /// <summary>Selects the tab at the given position (the engine's viewer sets it).</summary>
        public void ChangeSelectedSheet(int index) => SelectedSheet = index;

        /// <summary>The engine inserted a sheet: the tabs are read from it again.</summary>
        public void InsertSheet(int index, string name) => Reload();

        public void UpdateSelectedSheet()
        {
            SelectedSheet = tabSheets.IndexOf(ExcelLib.ActiveSheet);
        }

        /// <summary>The sheets that are hidden, by name, in the engine's order.</summary>
        public List<string> HiddenSheetNames => Enumerable.Range(0, AllSheetNames.Count).Where(ExcelLib.IsSheetHidden).Select(i => AllSheetNames[i]).ToList();

        private static bool CanChange => ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true;

        private static void Allow(CanExecuteRoutedEventArgs e, Func<bool> engineAllows)
        {
            if (CanChange && engineAllows())
            {
                e.CanExecute = true;
            }
        }

        private static void Run(ExecutedRoutedEventArgs e, Action engineCall)
        {
            engineCall();
            e.Handled = true;
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => tabSheets.Count > 0);

        /// <summary>A new sheet goes before the active one and becomes active.</summary>
        internal void DoInsertSheet(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertSheet(ExcelLib.ActiveSheet));

        internal void CanInsertSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanChangeSheets);

        /// <summary>The last visible sheet stays.</summary>
        internal void DoDeleteActiveSheet(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.DeleteActiveSheet);

        internal void CanDeleteActiveSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanChangeSheets() && tabSheets.Count > 1);

        internal void DoDuplicateSheet(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.CopySheet(ExcelLib.ActiveSheet, ExcelLib.ActiveSheet + 1));

        internal void CanDuplicateSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanChangeSheets);

        internal void DoHideSheet(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetSheetHidden(ExcelLib.ActiveSheet, true));

        internal void CanHideSheet(object sender, CanExecuteRoutedEventArgs e) => CanDeleteActiveSheet(sender, e);

        /// <summary>
        /// Shows the hidden sheet that the parameter names; without one, asks which (the first hidden sheet is
        /// proposed, the label lists them all).
        /// </summary>
        internal void DoUnHideSheets(object sender, ExecutedRoutedEventArgs e)
        {
            List<string> hidden = HiddenSheetNames;
            string name = e.Parameter as string;
            if (name == null)
            {
                var dialog = new InputDialog { UserInput = hidden.FirstOrDefault(), InputLabel = string.Join(", ", hidden), Title = InternationalStrings.SheetsApplicationName };
                name = DialogService.ShowDialog(dialog, sender) == true ? dialog.UserInput : null;
            }
            int index = name == null ? -1 : AllSheetNames.IndexOf(name);
            if (index >= 0 && ExcelLib.IsSheetHidden(index))
            {
                ExcelLib.SetSheetHidden(index, false);
            }
            e.Handled = true;
        }

        internal void CanUnHideSheets(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanChangeSheets() && AllSheetNames.Count > tabSheets.Count);

        /// <summary>The active sheet takes the name typed; the engine refuses a name that is taken or not valid.</summary>
        internal void DoRenameSheet(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new InputDialog { UserInput = SelectedSheetItem?.Name, Title = InternationalStrings.SheetsApplicationName };
            if (DialogService.ShowDialog(dialog, sender) == true && !ExcelLib.RenameSheet(ExcelLib.ActiveSheet, dialog.UserInput))
            {
                GaldeTix.Show(Application.Current?.MainWindow, OfficeSuite.Localization.Resources.OfficeStrings.InvalidReference, InternationalStrings.SheetsApplicationName, GaldeTixButton.OK, GaldeTixImage.Error);
            }
            e.Handled = true;
        }

        internal void CanRenameSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanChangeSheets);

        /// <summary>The move or copy dialog: the active sheet goes before the sheet picked (or to the end), moved or copied.</summary>
        internal void DoMoveOrCopySheet(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new CopyMoveSheetDialogViewModel(new List<Automation.SheetsWorkbookRotEntry> { Automation.SheetsWorkbookRotEntry.Current() });
            if (DialogService.ShowDialog(new Spreadsheet.Dialogs.CopyMoveSheetDialog { DataContext = model }, sender) == true && model.SelectedWorkbook != null)
            {
                int before = model.SelectedWorksheetIndex < 0 ? AllSheetNames.Count : model.SelectedWorksheetIndex;
                if (model.CreateACopy)
                    ExcelLib.CopySheet(ExcelLib.ActiveSheet, before);
                else
                    ExcelLib.MoveSheet(ExcelLib.ActiveSheet, before);
            }
            e.Handled = true;
        }

        internal void CanMoveOrCopySheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanChangeSheets);

        private void GoToTab(ExecutedRoutedEventArgs e, int tab)
        {
            if (tab >= 0 && tab < SheetNames.Count)
            {
                SelectedSheet = tab;
            }
            e.Handled = true;
        }

        internal void GotoFirstSheet(object sender, ExecutedRoutedEventArgs e) => GoToTab(e, 0);

        internal void GotoLastSheet(object sender, ExecutedRoutedEventArgs e) => GoToTab(e, SheetNames.Count - 1);

        internal void GotoNextSheet(object sender, ExecutedRoutedEventArgs e) => GoToTab(e, SelectedSheet + 1);

        internal void GotoPrevSheet(object sender, ExecutedRoutedEventArgs e) => GoToTab(e, SelectedSheet - 1);

        /// <summary>
        /// The developer's side bars, on the window's right, by their resource names; one that the program does not
        /// ship (the macro window and the HTML paste bar: no part holds their views; the formula dependencies, left out
        /// for the reason that 016's props give, so no tab offers it) does not open.
        /// </summary>
        private static void ShowDeveloperSideBar(ExecutedRoutedEventArgs e, string name)
        {
            if (Application.Current?.TryFindResource(name) is SideBarBase)
            {
                SideBarsService.ShowSideBar(name, SideBarPosition.Right);
            }
            e.Handled = true;
        }

        internal void ShowLiveLibLog(object sender, ExecutedRoutedEventArgs e) => ShowDeveloperSideBar(e, "LiveLogSideBar");

        internal void ShowDevFileStats(object sender, ExecutedRoutedEventArgs e) => ShowDeveloperSideBar(e, "DevFileStatsSideBar");

        internal void ShowMacroWindow(object sender, ExecutedRoutedEventArgs e) => ShowDeveloperSideBar(e, "ChartMacroSideBar");

        internal void ShowUndoWindow(object sender, ExecutedRoutedEventArgs e) => ShowDeveloperSideBar(e, "UndoDumpSideBar");

        internal void ShowFormulaDeps(object sender, ExecutedRoutedEventArgs e) => ShowDeveloperSideBar(e, "FormulaDepsSideBar");

        internal void ShowHtmlPasteBar(object sender, ExecutedRoutedEventArgs e) => ShowDeveloperSideBar(e, "HtmlPasteBar");

        private void OnSheetsChanged(object sender, EventArgs e)
        {
            Reload();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
