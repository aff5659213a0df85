using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The workbook's sheets: AllSheetNames holds every sheet in the engine's order, hidden ones included; SheetNames
    /// holds a tab for each visible one, and SelectedSheet is the active sheet's position among those tabs. Both follow
    /// the engine's sheet events.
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

        public void UpdateSelectedSheet()
        {
            SelectedSheet = tabSheets.IndexOf(ExcelLib.ActiveSheet);
        }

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
