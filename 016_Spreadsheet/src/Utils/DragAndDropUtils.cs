using MiraLor.Utils.Analytics;
using System.Windows;

namespace Spreadsheet.Utils
{
    class DragAndDropUtils
    {
        internal static string GetExternalAppId(IDataObject dataObject)
        {
            // Null when there is no data object, no id format, or a payload that is not the id's
            // text (as ExcelDragDropObject holds it).
            if ((dataObject != null) && dataObject.GetDataPresent("Quarefen.Sheets.AppId"))
            {
                return dataObject.GetData("Quarefen.Sheets.AppId") as string;
            }

            return null;
        }
    }
}
