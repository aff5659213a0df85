namespace Spreadsheet.Controls
{
    /// <summary>
    /// A function that a table's total cell can take, as its drop-down lists it: the name shown and the function's
    /// number that the engine takes.
    /// </summary>
    public class TotalsListItem
    {
        public TotalsListItem(string displayName, int funcNum)
        {
            DisplayName = displayName;
            FuncNum = funcNum;
        }

        public string DisplayName { get; }

        public int FuncNum { get; }
    }
}
