using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Ribbon
{
    /// <summary>
    /// A helper class providing helper methods and resources when dealing with the library number format.
    /// </summary>
    class NumberFormatHelper
    {
        /// <summary>
        /// Holds no state, so the constructor has nothing to set up.
        /// </summary>
        public NumberFormatHelper()
        { }
    }
}
