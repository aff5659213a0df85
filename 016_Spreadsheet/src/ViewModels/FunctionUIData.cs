using System.Collections.Generic;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// A function (or a defined name) that a formula box offers for the name being typed.
    /// </summary>
    public class FunctionUIData
    {
        public string Name { get; set; }

        public bool IsDefinedName { get; set; }
    }

    /// <summary>
    /// A category of functions in the formula bar's insert-function menu.
    /// </summary>
    public class FunctionCategoryUIData
    {
        public string Name { get; set; }

        public List<FunctionUIData> Functions { get; } = new List<FunctionUIData>();
    }
}
