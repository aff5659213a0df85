using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// The Insert Symbol dialog's symbol page: the symbols of the selected Unicode set that the selected font draws,
    /// in a wrapping list whose pick is the view model's SelectedSymbol. OnInsertCharacter hands the picked symbol
    /// (or the recent one) and its font to InsertCharacter.
    /// </summary>
    public class SymbolControl : UserControl
    {
        private readonly ListBox symbols = new ListBox();
        private InsertSymbolViewModel viewModel;

        public SymbolControl()
        {
            symbols.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            ScrollViewer.SetHorizontalScrollBarVisibility(symbols, ScrollBarVisibility.Disabled);
            symbols.SelectionChanged += Symbols_SelectionChanged;
            Content = symbols;
            DataContextChanged += SymbolControl_DataContextChanged;
        }

        public event InsertCharacterHandler InsertCharacter;

        public void OnInsertCharacter(bool isRecentTableVisible)
        {
            if (viewModel == null)
            {
                return;
            }

            int symbol = isRecentTableVisible ? viewModel.SelectedRecentSymbol : viewModel.SelectedSymbol;
            if (symbol < 0)
            {
                return;
            }

            InsertCharacter?.Invoke(this, symbol, isRecentTableVisible ? viewModel.SelectedRecentSymbolFontListItem : viewModel.SelectedFont);
        }

        private void SymbolControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            viewModel = DataContext as InsertSymbolViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            FillSymbols();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InsertSymbolViewModel.SelectedFont) || e.PropertyName == nameof(InsertSymbolViewModel.SelectedUnicodeSetItem))
            {
                FillSymbols();
            }
        }

        /// <summary>
        /// While the font's glyphs are still being read (GliphKeys empty), the whole set is listed.
        /// </summary>
        private void FillSymbols()
        {
            if (viewModel == null)
            {
                symbols.ItemsSource = null;
                return;
            }

            UnicodeSetItem set = viewModel.SelectedUnicodeSetItem;
            var glyphs = viewModel.UnicodeSets.GliphKeys;
            symbols.FontFamily = new FontFamily(viewModel.SelectedFont.FontName);
            symbols.ItemsSource = Enumerable.Range(set.SetStart, set.SetEnd - set.SetStart + 1)
                .Where(symbol => (symbol < 0xD800 || symbol > 0xDFFF) && (glyphs.Count == 0 || glyphs.Contains(symbol)))
                .Select(char.ConvertFromUtf32)
                .ToList();
            symbols.SelectedItem = viewModel.SelectedSymbol < 0 ? null : char.ConvertFromUtf32(viewModel.SelectedSymbol);
        }

        private void Symbols_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel != null && symbols.SelectedItem is string symbol)
            {
                viewModel.SelectedSymbol = char.ConvertToUtf32(symbol, 0);
            }
        }
    }
}
