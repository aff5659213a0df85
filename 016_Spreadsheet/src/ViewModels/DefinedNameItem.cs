namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// One entry of the name box's drop-down: a defined name and the section it is listed under (table names or
    /// defined names).
    /// </summary>
    public class DefinedNameItem
    {
        public string Name { get; set; }

        public string Category { get; set; }
    }
}
