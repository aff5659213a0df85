using System;

namespace Spreadsheet
{
    /// <summary>
    /// Whether the formula box completes what is typed into a cell.
    /// </summary>
    [Serializable]
    public class AutoCompleteSettings
    {
        public bool AutoComplete { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is AutoCompleteSettings otherAutoCompleteSettings &&
                   otherAutoCompleteSettings.AutoComplete == AutoComplete;
        }
    }
}
