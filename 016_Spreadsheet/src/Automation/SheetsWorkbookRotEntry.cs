using System.Collections.Generic;
using System.Linq;
using ExcelLibInterop;

namespace Spreadsheet.Automation
{
    /// <summary>A workbook that a sheet can be moved or copied to: its sheets' names, in order.</summary>
    public interface ISheetsWorkbook
    {
        IEnumerable<string> Sheets();
    }

    /// <summary>
    /// A workbook that the move or copy dialog offers, by a stable id and the name it shows: the "new workbook" entry
    /// (no workbook) or the open one (Current), whose sheets the engine lists.
    /// </summary>
    public class SheetsWorkbookRotEntry
    {
        public SheetsWorkbookRotEntry(string stableId, string documentName, string filePath, ISheetsWorkbook workbook)
        {
            StableId = stableId;
            DocumentName = documentName;
            FilePath = filePath;
            Workbook = workbook;
        }

        public string StableId { get; }

        public string DocumentName { get; }

        public string FilePath { get; }

        public ISheetsWorkbook Workbook { get; }

        /// <summary>The open workbook, shown by its document's title.</summary>
        public static SheetsWorkbookRotEntry Current() =>
            new SheetsWorkbookRotEntry("Current", MiraLor.EldaNix.CurrentMSApp?.WindowViewModel?.DocumentTitle, null, new OpenWorkbook());

        private class OpenWorkbook : ISheetsWorkbook
        {
            public IEnumerable<string> Sheets() => ExcelLib.GetSheetInfos().Select(sheet => sheet.Name);
        }
    }
}
