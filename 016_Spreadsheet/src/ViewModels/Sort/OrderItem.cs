/*
 * Pairs the text of an order option with the direction flag that Item.UpdateOrderItems sets for
 * it.
 */
namespace Spreadsheet.ViewModels.Sort
{
    internal class OrderItem
    {
        internal OrderItem(string stringId, bool order)
        {
            DisplayText = stringId;
            Order = order;
        }

        #region Properties
        public string DisplayText { get; set; }

        internal bool Order { get; set; }
        #endregion
    }
}
