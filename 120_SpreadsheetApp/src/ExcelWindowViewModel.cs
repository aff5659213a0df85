using Spreadsheet.ViewModels;

namespace SpreadsheetApp
{
    public class ExcelWindowViewModel
    {
        /// <summary>
        /// One factory instance shared by every caller through the static property.
        /// </summary>
        private static ViewModelsFactory impl = new ViewModelsFactory();
        public static ViewModelsFactory ViewModelsFactory { get { return impl; } }
    }
}
