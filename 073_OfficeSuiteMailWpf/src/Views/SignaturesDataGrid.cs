/*
 * Data grid that changes keyboard handling for renaming. Enter always commits the current row and
 * leaves edit mode. Tab, while an item is being edited, moves the selection to the next row,
 * wrapping to the first after the last, and starts editing it. Every other key gets the default
 * handling.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Views;

public class SignaturesDataGrid : DataGrid
{
    protected override void OnKeyDown(KeyEventArgs e)
    {
        var isCurrentItemEditing = ((IEditableCollectionView)Items)?.IsEditingItem;
        if (e.Key == Key.Enter)
        {
            CommitEdit(DataGridEditingUnit.Row, exitEditingMode: true);
            e.Handled = true;
        }
        else if (e.Key == Key.Tab && isCurrentItemEditing == true)
        {
            var newRowNumber = SelectedIndex + 1;
            // Example: with 3 rows and SelectedIndex 2, the index becomes 3, which equals Count,
            // so it wraps to 0. With no selection (-1), it becomes 0.
            newRowNumber = System.Math.Max(0, System.Math.Min(Items.Count, newRowNumber));
            if (newRowNumber == Items.Count)
            {
                newRowNumber = 0;
            }

            SelectedIndex = newRowNumber;

            BeginEdit();
            e.Handled = true;
        }
        else
        {
            base.OnKeyDown(e);
        }
    }
}
