/*
 * Shows the standard Win32 open and save dialogs and returns what the user chose, or null when the
 * dialog is closed without confirming. The open dialog allows several existing files. The save
 * dialog builds its filter from the suggested file name's extension and localized labels, and
 * falls back to an all-files filter when building or applying it fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;
using MiraLor.Localization;
using GalreRex.Mail;

namespace GalreRex.Mail.Wpf.Utils
{
    public class InputOutputServiceImpl : IInputOutputService
    {
        private readonly ILocalization localization;

        public InputOutputServiceImpl(ILocalization localization)
        {
            this.localization = localization;
        }

        public IEnumerable<string> OpenFileDialog(string defaultPath, string title)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = title;
            openFileDialog.CheckFileExists = true;
            openFileDialog.InitialDirectory = defaultPath;
            openFileDialog.Multiselect = true;

            // ShowDialog returns a nullable bool; only true counts as confirmation, so false and
            // null both lead to the null return.
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                // With Multiselect on, FileNames holds every selected path.
                return openFileDialog.FileNames;
            }

            return null;
        }

        public string SaveFileDialog(string defaultPath, string fileName, string title)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = title;
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.InitialDirectory = defaultPath;
            saveFileDialog.FileName = fileName;
            saveFileDialog.AddExtension = true;

            // The Filter setter throws ArgumentException for a malformed filter string, and
            // FileInfo throws for invalid names, so either failure falls back to the localized
            // all-files filter.
            try
            {
                saveFileDialog.Filter = CreateFilterString(fileName);
            }
            catch (Exception)
            {
                saveFileDialog.Filter = localization.Localize("OpenFileDialogFilterAllFiles");
            }

            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                return saveFileDialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// Builds a "description|pattern" filter for the file's extension followed by the all-files
        /// entry. For example, "report.pdf" gives the localized extension label formatted with
        /// ".PDF", then "|*.pdf|", then the all-files resource. That resource must itself be a
        /// complete description and pattern pair for the combined string to be valid.
        /// </summary>
        private string CreateFilterString(string fileName)
        {
            var file = new FileInfo(fileName);
            string extension = file.Extension;

            // Names without an extension get only the all-files filter.
            if (String.IsNullOrEmpty(extension))
            {
                return localization.Localize("OpenFileDialogFilterAllFiles");
            }

            StringBuilder result = new StringBuilder();
            result.Append(String.Format(localization.Localize("OSM_ExtensionFile"), extension.ToUpper()));
            result.Append("|*");
            result.Append(extension);
            result.Append("|");
            result.Append(localization.Localize("OpenFileDialogFilterAllFiles"));

            return result.ToString();
        }
    }
}
