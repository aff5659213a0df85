/*
 * Converts between a sheet index and its display name, reading the current sheet list from the
 * sheets view model on each call; -1 stands for the whole workbook.
 */
using Spreadsheet.ViewModels;
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ValueConverters
{
    class SheetIndexToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int sheetIndex = (int)value;
            if (sheetIndex == -1)
            {
                return OfficeStrings.Workbook;
            }

            var sheetNames = ViewModelsFactory.SheetsViewModel.SheetNames;
            // An index past the last sheet gives null.
            if (sheetIndex < sheetNames.Count)
            {
                return sheetNames[sheetIndex].Name;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = value as string;

            if (name == OfficeStrings.Workbook)
            {
                return -1;
            }

            var sheetNames = ViewModelsFactory.SheetsViewModel.SheetNames;
            for (int i = 0; i < sheetNames.Count; i++)
            {
                // The first sheet with that exact name wins.
                if (sheetNames[i].Name == name)
                { 
                    return i; 
                }
            }

            // -2 marks a name that matches no sheet, kept apart from the workbook's -1.
            return -2;
        }
    }
}
