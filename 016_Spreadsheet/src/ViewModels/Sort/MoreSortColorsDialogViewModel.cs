/*
 * Builds the list for the dialog that shows every font or cell color found in a sort range. The
 * optional no-color entry goes first, then one entry per color, all with the same border color
 * taken from the application resources. The entry that matches the level's current color criteria,
 * if any, is selected when the dialog opens.
 */
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels.Dialogs;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels.Sort
{
    /// <summary>
    /// One row of the dialog list. Only the no-color row sets Text; color rows set Entry instead.
    /// </summary>
    public class TextWithColorItem
    {
        public string Text { get; set; }
        public bool HasText => !string.IsNullOrEmpty(Text);
        public Brush Fill { get; set; }
        public ColorListEntry Entry { get; set; }
        public Color BorderColor { get; set; }
    }

    public class MoreSortColorsDialogViewModel : INotifyPropertyChanged
    {
        private bool _isFont;
        private ObservableCollection<TextWithColorItem> _colors;
        private TextWithColorItem _selectedColorItem;
        private string _listLabel;

        public MoreSortColorsDialogViewModel(bool isFont, SortColorsViewModel colors, string listLabel)
        {
            _isFont = isFont;
            _listLabel = listLabel;

            _colors = new ObservableCollection<TextWithColorItem>();
            if (colors.HasNoFillColor)
            {
                // The wording of the no-color entry depends on whether font colors or fills are
                // listed.
                var noColorText = _isFont
                    ? QuareFen.Localization.Resources.SharedStrings.Generic_NoColorsAutomatic
                    : QuareFen.Localization.Resources.SharedStrings.miNoFill;
                _colors.Add(new TextWithColorItem()
                {
                    Text = noColorText,
                    Fill = Brushes.Transparent,
                    BorderColor = (Application.Current.Resources["InputControlBorderBrush"] as SolidColorBrush).Color,
                });
            }

            // Read once before the loop; the cast to SolidColorBrush needs that resource to be a
            // solid brush.
            var borderBrush = Application.Current.Resources["InputControlBorderBrush"] as SolidColorBrush;
            foreach (var entry in colors.Entries)
            {
                _colors.Add(new TextWithColorItem()
                {
                    Fill = entry.Brush,
                    Entry = entry,
                    BorderColor = borderBrush.Color
                });
            }

            var existingCriteria = colors.ExistingCriteria;
            if (existingCriteria != null)
            {
                // A no-color criteria selects the only row with text, the no-color one. Any other
                // criteria selects the first color row whose entry IsPickedBy accepts it. The
                // no-color row has no Entry and so never matches there. With no match, or with no
                // existing criteria, nothing is selected.
                _selectedColorItem = existingCriteria.IsNoColor
                    ? _colors.FirstOrDefault(item => item.HasText)
                    : _colors.FirstOrDefault(item => item.Entry?.IsPickedBy(existingCriteria) ?? false);
            }
        }

        /// <summary>
        /// The title follows the same font or fill choice as the no-color label.
        /// </summary>
        public string DialogTitle => _isFont ? OfficeStrings.AvailableFontColors : OfficeStrings.AvailableCellColors;

        public string ListLabel => _listLabel;

        public ObservableCollection<TextWithColorItem> Items => _colors;

        public TextWithColorItem SelectedColorItem
        {
            get
            {
                return _selectedColorItem;
            }

            set
            {
                if (_selectedColorItem != value)
                {
                    _selectedColorItem = value;
                    RaisePropertyChanged(nameof(SelectedColorItem));
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
