using MiraLor.Utils.Analytics;
using System.Windows;

namespace Spreadsheet.Utils
{
    class DragAndDropUtils
    {
        internal static string GetExternalAppId(IDataObject dataObject)
        {
            // Null when there is no data object, no id format, or a payload that is not a
            // SheetsAppId.
            if ((dataObject != null) && dataObject.GetDataPresent("Quarefen.Sheets.AppId"))
            {
                SheetsAppId sheetsAppId = dataObject.GetData("Quarefen.Sheets.AppId") as SheetsAppId;
                return sheetsAppId?.Id;
            }

            return null;
        }
    }
}
