/*
 * Implements WPF IDataObject for three string formats: an app id, a sheet name and sheet data.
 * Only the first two can be set; sheet data is created on the first GetData by saving the named
 * sheet to a new temporary file through SaveForCopy, and the path is reused afterwards. The
 * Type-based members and SetData(object) throw NotImplementedException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;

namespace Spreadsheet.Utils
{
    public class ExcelDragDropObject : IDataObject
    {
        private string _appId;
        private string _sheetName;
        /// <summary>
        /// Temp file path holding the saved sheet; null until the first SheetData request made
        /// while a sheet name is set.
        /// </summary>
        private string _data;

        #region IDataObject Members

        public object GetData(string format)
        {
            return GetData(format, true);
        }

        public object GetData(string format, bool autoConvert)
        {
            switch (format)
            {
                case "Quarefen.Sheets.AppId":
                    return _appId;
                case "Quarefen.Sheets.SheetName":
                    return _sheetName;
                case "Quarefen.Sheets.SheetData":
                    // Created lazily once; without a sheet name nothing is saved, null is returned
                    // and a later request tries again.
                    if (_data == null)
                    {
                        if (!string.IsNullOrEmpty(_sheetName))
                        {
                            // GetTempFileName creates an empty, uniquely named file whose path is
                            // passed to SaveForCopy with a one-item sheet list.
                            _data = Path.GetTempFileName();
                            ExcelLibInterop.ExcelLib.SaveForCopy(_data, new List<string> {_sheetName});
                        }
                    }

                    return _data;
                default:
                    return null;
            }
        }

        public object GetData(Type format)
        {
            throw new NotImplementedException();
        }

        public bool GetDataPresent(string format)
        {
            return GetDataPresent(format, true);
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            switch (format)
            {
                case "Quarefen.Sheets.AppId":
                    return !string.IsNullOrEmpty(_appId);
                case "Quarefen.Sheets.SheetName":
                    return !string.IsNullOrEmpty(_sheetName);
                case "Quarefen.Sheets.SheetData":
                    // Reports true as soon as a sheet name is set, before the file exists, without
                    // creating it.
                    if (_data == null)
                    {
                        return !string.IsNullOrEmpty(_sheetName);
                    }

                    return true;
                default:
                    return false;
            }
        }

        public bool GetDataPresent(Type format)
        {
            throw new NotImplementedException();
        }

        public string[] GetFormats()
        {
            return GetFormats(true);
        }

        public string[] GetFormats(bool autoConvert)
        {
            // SheetData is not listed here even when GetDataPresent reports it, so it is reachable
            // only by asking for it by name.
            if (!string.IsNullOrEmpty(_appId) && !string.IsNullOrEmpty(_sheetName))
            {
                return new[]
                {
                    "Quarefen.Sheets.AppId",
                    "Quarefen.Sheets.SheetName"
                };
            }

            if (!string.IsNullOrEmpty(_appId))
            {
                return new[] {"Quarefen.Sheets.AppId"};
            }

            if (!string.IsNullOrEmpty(_sheetName))
            {
                return new[] {"Quarefen.Sheets.SheetName"};
            }

            return Array.Empty<string>();
        }

        public void SetData(object data)
        {
            throw new NotImplementedException();
        }

        public void SetData(string format, object data)
        {
            SetData(format, data, true);
        }

        public void SetData(string format, object data, bool autoConvert)
        {
            switch (format)
            {
                case "Quarefen.Sheets.AppId":
                    // A non-string value becomes null, which makes the format read as absent.
                    _appId = data as string;
                    break;
                case "Quarefen.Sheets.SheetName":
                    _sheetName = data as string;
                    break;
                default:
                    // Any other format, SheetData included, is rejected.
                    throw new NotImplementedException();
            }
        }

        public void SetData(Type format, object data)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
