/*
 * Maps spreadsheet file extensions to numeric file-type codes and back, tests whether a string's
 * first code point falls in a table of code-point ranges, and wraps the chart editor pointer
 * returned by ExcelLibInterop.ExcelLib.GetUIChartEditor in DocumentLibrary.IChartEditor objects,
 * both for a worksheet drawing editor and as a static accessor.
 */
using System;
using System.Collections.Generic;

using QuareFen;

namespace Spreadsheet.Utils
{
    class ExcelUtils
    {
        /// <summary>
        /// Sorted flat list of inclusive ranges: each even index holds a range start and the next
        /// odd index its end, which startsWithRTL depends on.
        /// </summary>
        static int[] g_RTLranges = {0x5BE,   0x5BE,   0x5C0,   0x5C0,   0x5C3,   0x5C3,   0x5C6,   0x5C6,
                                    0x5D0, 0x5EA, 0x5F0, 0x5F4, 0x608,   0x608,   0x60B,   0x60B,   0x60D,   0x60D,
                                    0x61B, 0x61B, 0x61E, 0x64A, 0x66D, 0x66F, 0x671,   0x6D5, 0x6E5, 0x6E6,    0x6EE,  0x6EF,
                                    0x6FA, 0x70D, 0x710, 0x710, 0x712, 0x72F, 0x74D, 0x7A5, 0x7B1,   0x7B1, 0x7C0, 0x7EA,  0x7F4,  0x7F5,
                                    0x7FA, 0x7FA, 0x800,   0x815, 0x81A, 0x81A, 0x824,   0x824, 0x828,   0x828,  0x830,  0x83E,
                                    0x840, 0x858, 0x85E,   0x85E, 0x200F, 0x200F, 0xFB1D, 0xFB1D, 0xFB1F, 0xFB28,
                                    0xFB2A, 0xFB36, 0xFB38, 0xFB3C, 0xFB3E, 0xFB3E, 0xFB40, 0xFB41, 0xFB43, 0xFB44,
                                    0xFB46, 0xFBC1, 0xFBD3, 0xFD3D, 0xFD50, 0xFD8F, 0xFD92, 0xFDC7, 0xFDF0, 0xFDFC,
                                    0xFE70, 0xFE74, 0xFE76, 0xFEFC, 0x10800, 0x10805, 0x10808, 0x10808, 0x1080A, 0x10835,
                                    0x10837, 0x10838, 0x1083C, 0x1083C, 0x1083F, 0x10855, 0x10857, 0x1085F, 0x10900, 0x1091B,
                                    0x10920, 0x10939, 0x1093F, 0x1093F, 0x10A00, 0x10A00,
                                    0x10A10, 0x10A13, 0x10A15, 0x10A17, 0x10A19, 0x10A33, 0x10A40, 0x10A47, 0x10A50, 0x10A58,
                                    0x10A60, 0x10A7F, 0x10B00, 0x10B35, 0x10B40, 0x10B55, 0x10B58, 0x10B72, 0x10B78, 0x10B7F};

        public static int FileExtToFileType(string name)
        {
            // Keys are matched exactly with the default case-sensitive comparer, so ".XLSX" or
            // "xlsx" without the dot yields 0.
            Dictionary<string, int> exts = new Dictionary<string, int>
            {
                {".csv", 1},//csv
                {".xls", 2},//xls
                {".xlsx", 3},//xlsx
                {".xltx", 4},//xltx
                {".xlsm", 5},//xlsm
                {".ods", 6},//ods
                {".xlt", 7},//xlt
                {".xltm", 8} //xltm
            };

            try
            {
                return exts[name];
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
            catch (ArgumentNullException)
            {
                // A null name makes the indexer throw, so null also maps to 0.
                return 0;
            }
        }

        public static string FileTypeToFileExt(int fileType)
        {
            switch (fileType)
            {
                case 1:return ".csv";
                case 2: return ".xls";
                case 3: return ".xlsx";
                case 4: return ".xltx";
                case 5: return ".xlsm";
                case 6: return ".ods";
                case 7: return ".xlt";
                case 8: return ".xltm";
                // Internal mapping, two conventions for extensions - internal/external, kept in same mapping function not to confuse it with the functions above
                case 9: return ".xlsx";
                case 10: return ".xls";
                default:
                    return "";
            }
        }

        public static bool startsWithRTL(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Reads a whole surrogate pair, so code points above 0xFFFF are tested correctly.
            int cp = Char.ConvertToUtf32(text, 0);
            int insertAt = Array.BinarySearch(g_RTLranges, cp);

            // An exact hit on any stored value is a range boundary, which is inclusive.
            if (0 <= insertAt)
            {
                return true;
            }

            // An odd insertion point means cp lies after a range start and before its end; for
            // 0x5D5 the point is 9, between 0x5D0 and 0x5EA, so true, while 0x5C1 gives 4, between
            // ranges, so false.
            insertAt = -(insertAt + 1);
            return 0 != (insertAt % 2) && cp > g_RTLranges[insertAt - 1];
        }
    }

    public class ExcelWorksheetDrawingEditor : DocumentLibrary.ShapesSheetEditor
    {
        public ExcelWorksheetDrawingEditor(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn)
        { }
        
        public override DocumentLibrary.IChartEditor getChartEditor()
        {
            // Every call builds a new wrapper around the native UI chart editor instead of using
            // the base class's editor.
            return GetUIChartEditor();
        }
        
        public DocumentLibrary.IChartEditor GetUIChartEditor()
        {
            return new DocumentLibrary.IChartEditor(ExcelLibInterop.ExcelLib.GetUIChartEditor(), false);
        }
    }

    public static class ExcelUIChartEditor
    {
        public static DocumentLibrary.IChartEditor Instance
        {
            get
            {
                // A new wrapper is returned on each access, and null when the native pointer is
                // zero.
                if (ExcelLibInterop.ExcelLib.GetUIChartEditor() != IntPtr.Zero)
                    return new DocumentLibrary.IChartEditor(ExcelLibInterop.ExcelLib.GetUIChartEditor(), false);
                return null;
            }
        }
    }
}
