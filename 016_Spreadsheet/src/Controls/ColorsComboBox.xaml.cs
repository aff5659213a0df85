/*
 * Lays out the items of an enclosing ComboBox's dropdown as a grid of 32-pixel squares when the
 * dropdown's root Grid loads. It finds the ComboBox, sizes the Grid, builds its rows and columns,
 * then writes a Row and Col (and, for a text header, a ColSpan) onto each ColorOrIconItem so the
 * item templates can place themselves.
 */
using Spreadsheet.ViewModels.Sort;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ColorsComboBox.xaml
    /// </summary>
    public partial class ColorsComboBox : UserControl
    {
        public ColorsComboBox()
        {
            InitializeComponent();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid rootElement = sender as Grid;
            // Walks two TemplatedParent levels up from the Grid to reach the ComboBox; any break
            // in that chain leaves parentComboBox null.
            ComboBox parentComboBox = ((sender as Grid)?.TemplatedParent as ComboBox)?.TemplatedParent as ComboBox;
            // Only a List<ColorOrIconItem> is accepted; any other ItemsSource type gives null and,
            // through the count check, an early return.
            List<ColorOrIconItem> items = parentComboBox?.ItemsSource as List<ColorOrIconItem>;

            int nrItems = items?.Count ?? 0;
            if(nrItems == 0)//no items to show
            {
                return;
            }

            // Whether the layout has a header is judged from the first item alone.
            bool hasText = !string.IsNullOrEmpty(items[0].Text);

            rootElement.Width = parentComboBox.ActualWidth;
            int SQUARE_WIDTH = 32;
            // Columns are the ComboBox width divided by 32, rounded up and at least 5; for
            // example, width 100 gives 3.125, then 4, then 5, so the Grid becomes 160 wide.
            double nrItemsOnFirstLine = parentComboBox.ActualWidth / SQUARE_WIDTH;
            int nrItemsOnFirstLine_int = (int)nrItemsOnFirstLine;
            if (nrItemsOnFirstLine_int < nrItemsOnFirstLine)
            {
                nrItemsOnFirstLine_int++;
            }
            nrItemsOnFirstLine_int = System.Math.Max(nrItemsOnFirstLine_int, 5);
            rootElement.Width = nrItemsOnFirstLine_int * SQUARE_WIDTH;
            rootElement.RowDefinitions.Clear();
            rootElement.ColumnDefinitions.Clear();
            // With a header, row 0 holds item 0 and one row is added per column-count block of the
            // rest; for example, 12 items and 5 columns give rows for items 1, 6 and 11, so four
            // rows in all.
            if (hasText)
            {
                //add header
                rootElement.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });//header row
                for (int i = 1; i < nrItems; i = i + nrItemsOnFirstLine_int)
                {
                    rootElement.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                }
            }
            else
            {
                for (int i = 0; i < nrItems; i = i + nrItemsOnFirstLine_int)
                {
                    rootElement.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                }
            }

            for (int j = 0; j < nrItemsOnFirstLine_int; j++)
            {
                rootElement.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }
            // A star column after the fixed columns takes up any leftover width.
            rootElement.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            int currentItem = 0;
            int row = 0;
            int col = 0;
            if (hasText)
            {
                // The header spans every fixed column plus the star column.
                items[0].ColSpan = nrItemsOnFirstLine_int + 1;
                row++;
                currentItem++;
            }
            // Fills each row left to right, then wraps to column 0 of the next row until every
            // item has a place.
            for (; currentItem < nrItems;)
            {
                for (; col < nrItemsOnFirstLine_int && currentItem < nrItems; currentItem++, col++)
                {
                    items[currentItem].Row = row;
                    items[currentItem].Col = col;
                }
                col = 0;
                row++;
            }

        }
    }
}
