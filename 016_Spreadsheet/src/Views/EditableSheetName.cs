using ExcelLibInterop;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views
{
    /// <summary>
    /// A sheet's name being typed on its tab (the tab's name box carries it as its Tag); committing renames the sheet
    /// through the engine, and is refused when the engine refuses the name.
    /// </summary>
    public class EditableSheetName
    {
        public EditableSheetName(SheetTabItem tab)
        {
            Tab = tab;
            Name = tab.Name;
        }

        public SheetTabItem Tab { get; }

        public string Name { get; set; }

        public bool CommitChanges()
        {
            if (Name == Tab.Name)
            {
                return true;
            }

            int sheet = ViewModelsFactory.SheetsViewModel.AllSheetNames.IndexOf(Tab.Name);
            return sheet >= 0 && ExcelLib.RenameSheet(sheet, Name);
        }
    }

    /// <summary>
    /// The data of a list box item being dragged out of its list (a pivot field of the side bar's areas): the list, the
    /// item's container and its index.
    /// </summary>
    public class ListBoxDragSourceInfo
    {
        public System.Windows.Controls.ListBox Source { get; set; }

        public object SourceItem { get; set; }

        public int Index { get; set; }
    }
}
