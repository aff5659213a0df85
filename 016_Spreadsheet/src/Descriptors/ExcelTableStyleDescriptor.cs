/*
 * Maps a table style group number to its localized description: 0, 1 and 2 select
 * excel_table_style0, excel_table_style1 and excel_table_style2, and any other number falls
 * through the switch, so the initial empty string is returned unchanged.
 */
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.Descriptors
{
    class ExcelTableStyleDescriptor
    {

        public static string GetDescription(int group)
        {
            var description = string.Empty;

            switch (group) {
                case 0:
                    description = OfficeStrings.excel_table_style0;
                    break;
                case 1:
                    description = OfficeStrings.excel_table_style1;
                    break;
                case 2:
                    description = OfficeStrings.excel_table_style2;
                    break;
            }

            return description;
        }
    }
}
