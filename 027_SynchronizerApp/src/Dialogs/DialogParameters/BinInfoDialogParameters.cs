/*
 * Carries data for a bin information dialog, built either for one named item or for a count of
 * items, each with the days items stay in the bin.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class BinInfoDialogParameters : IDialogParameters
    {
        public BinInfoDialogParameters(string itemMoved, int daysKeptInBin)
        {
            ItemMoved = itemMoved;
            DaysKeptInBin = daysKeptInBin;
            ItemsMovedCount = 1;
        }

        public BinInfoDialogParameters(int itemsMovedCount, int daysKeptInBin)
        {
            ItemsMovedCount = itemsMovedCount;
            // The count form leaves ItemMoved null, so a null name marks the multi-item case.
            ItemMoved = null;
            DaysKeptInBin = daysKeptInBin;
        }

        public string ItemMoved { get; }
        
        public int ItemsMovedCount { get; }
        
        public int DaysKeptInBin { get; }
    }
}
