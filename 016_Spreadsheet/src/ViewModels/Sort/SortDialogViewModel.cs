using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.Sort
{
    /// <summary>
    /// The sort dialog's model: the levels that sort the selection's rows in turn, each by a column of the selection, on
    /// its values or its cell or font colour, in an order (A to Z, or the colour on top); whether the selection's first
    /// row holds headings (then it stays in place, and names the columns).
    /// </summary>
    internal class SortDialogViewModel : INotifyPropertyChanged
    {
        private bool hasHeaders;
        private Item selectedLevel;

        public SortDialogViewModel()
        {
            hasHeaders = ExcelLib.SelectionHasHeaders();
            AddLevel();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Item> Levels { get; } = new ObservableCollection<Item>();

        public Item SelectedLevel
        {
            get => selectedLevel;
            set { selectedLevel = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedLevel))); }
        }

        /// <summary>The first row holds headings: the levels' columns are named by them again.</summary>
        public bool HasHeaders
        {
            get => hasHeaders;
            set
            {
                hasHeaders = value;
                foreach (Item level in Levels)
                {
                    int column = level.SelectedItem?.Index ?? 0;
                    level.SortItems = Columns();
                    level.SelectedItem = level.SortItems[column];
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasHeaders)));
            }
        }

        public ICommand AddLevelCommand => new DelegateCommand(_ => AddLevel());

        public ICommand DeleteLevelCommand => new DelegateCommand(_ => Levels.Remove(SelectedLevel), _ => SelectedLevel != null && Levels.Count > 1);

        private List<SortItem> Columns()
        {
            ExcelRange range = ExcelLib.ActiveRange;
            CellAddress topLeft = range.TopLeft;
            return Enumerable.Range(0, range.ColumnsCount).Select(i => new SortItem(i, false, hasHeaders, new CellAddress(topLeft.Row, topLeft.Col + i))).ToList();
        }

        private void AddLevel()
        {
            var level = new Item
            {
                Label = OfficeStrings.Label_Column,
                SortItems = Columns(),
                SortTypeItems = new List<SortTypeItem>
                {
                    new SortTypeItem(OfficeStrings.SortOnValues, SortType.NormalText),
                    new SortTypeItem(OfficeStrings.AvailableCellColors, SortType.CellColorSort),
                    new SortTypeItem(OfficeStrings.AvailableFontColors, SortType.FontColorSort)
                }
            };
            level.SelectedItem = level.SortItems[0];
            level.SelectedSortTypeItem = level.SortTypeItems[0];
            level.UpdateOrderItems();
            level.SelectedOrderItem = level.OrderItems[0];
            Levels.Add(level);
            SelectedLevel = level;
        }

        /// <summary>The levels sort the selection (the engine sorts by each in turn).</summary>
        internal void Apply()
        {
            var options = new SortOptions { HasHeaders = hasHeaders };
            foreach (Item level in Levels.Where(l => l.SelectedItem != null))
            {
                options.Levels.Add(new SortLevelOptions
                {
                    Index = level.SelectedItem.Index,
                    Type = level.SelectedSortTypeItem?.SortType ?? SortType.NormalText,
                    Ascending = level.SelectedOrderItem?.Order ?? true,
                    Criteria = level.SelectedColorOrIconItem == null ? null : new SortCriteria
                    {
                        Color = (level.SelectedColorOrIconItem.Color as SolidColorBrush)?.Color,
                        Gradient = level.SelectedColorOrIconItem.Gradient
                    }
                });
            }
            ExcelLib.SortSelectionBy(options);
        }
    }
}
