/*
 * Shows the Save As dialog for the main window's OfficeDocumentViewModel and returns the chosen
 * path and file type. It offers the view model's save formats, fixes the suggested name to a
 * saveable extension and preselects the matching filter. A FileOk handler keeps the dialog open
 * when the target file is locked. It reads and writes the last Save As folder in settings as a map
 * keyed by application id, so each application keeps its own folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using MiraLor.FileSavers;
using MiraLor.Utils;

namespace MiraLor.Controls.FileMenuWindow.SaveAs
{
    public class SaveAsFileSelector
    {
		/// <summary>
		/// A null initialDirectory falls back to the remembered folder, just like the overload
		/// without one.
		/// </summary>
		public bool TryGetFileName(string initialDirectory, out string fileName, out string fileType)
        {
            return TryGetFileNameCore(initialDirectory, out fileName, out fileType);
        }

        public bool TryGetFileName(out string fileName, out string fileType)
        {
            return TryGetFileNameCore(null, out fileName, out fileType);
        }

		private bool TryGetFileNameCore(string initialDirectory, out string fileName, out string fileType)
        {
			// Assumes the main window's DataContext is an OfficeDocumentViewModel; any other type
			// makes this cast throw.
			OfficeDocumentViewModel viewModel = (OfficeDocumentViewModel)Application.Current.MainWindow.DataContext;
            var formats = viewModel.FileSaveExtensions();
            var currentFileName = viewModel.CurrentFile.FileName;
            var initialFileName = FixFileNameExtensionForSupportedFileTypes(currentFileName, formats, viewModel);

            var dialog = viewModel.SaveFileDialog();
            dialog.Filter = formats;
            dialog.InitialDirectory = initialDirectory ?? GetLastSaveAsFolder(viewModel);
            dialog.FileName = initialFileName;
            // The dialog's FilterIndex is 1-based while IndexFileType uses 0-based positions,
            // hence +1 here and -1 below. An extension at position 0 selects filter 1.
            dialog.FilterIndex = IndexFileType.GetIndexByFileType(Path.GetExtension(initialFileName), formats) + 1;
            
            // FileOk fires before the dialog closes, so its handler can cancel and keep the dialog
            // open.
            dialog.FileOk += SaveFileDialog_FileOk;

            if (dialog.ShowDialog() == true)
            {
                // Only a confirmed save updates the remembered folder; a cancel leaves it as it
                // was.
                SetLastSaveAsFolder(Path.GetDirectoryName(dialog.FileName));
                fileType = IndexFileType.GetFileTypeByIndex(dialog.FilterIndex - 1, formats);
                fileName = dialog.FileName;
                return true;
            }
            
            fileType = null;
            fileName = null;
            return false;
		}

        /// <summary>
        /// Cancelling the event keeps the dialog open so another name can be picked. Saving over
        /// the document's own local file is let through when the view model allows overriding it,
        /// and the lock check is skipped then.
        /// </summary>
        private void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            var saveFileDialog = sender as SaveFileDialog;
            
            if (saveFileDialog != null)
            {
                OfficeDocumentViewModel viewModel = (OfficeDocumentViewModel)Application.Current.MainWindow.DataContext;

                if (viewModel.LocalFilePath == saveFileDialog.FileName && viewModel.CanOverrideLocalFile())
                {
                    return;
                }

                if (FilesHelper.IsLocked(saveFileDialog.FileName, allowReadSharing: true))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A name with no extension, or one the view model cannot save, gets the first format in
        /// the filter list. For example, "report" becomes "report" with that first extension; names
        /// with a saveable extension are returned unchanged.
        /// </summary>
        private string FixFileNameExtensionForSupportedFileTypes(string filename, string formats, OfficeDocumentViewModel viewModel)
        {
            var extension = Path.GetExtension(filename);
            if (string.IsNullOrEmpty(extension) || !viewModel.CanSaveFormat(extension))
            {
                var fixedExtension = IndexFileType.GetFileTypeByIndex(0, formats);
                return Path.ChangeExtension(filename, fixedExtension);
            }
            return filename;
        }

        /// <summary>
        /// New documents start in the Personal folder and existing ones in their local file's
        /// folder. A stored folder for this application wins if it still exists. Any exception is
        /// swallowed, so the result can be empty.
        /// </summary>
        private string GetLastSaveAsFolder(OfficeDocumentViewModel viewModel)
        {
            string lastSaveAsFolder = string.Empty;
            try
            {
                if (viewModel.IsNew)
                {
                    lastSaveAsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                else
                {
                    // The as-cast yields null for keys that are not local files, which leaves the
                    // empty result.
                    lastSaveAsFolder = Path.GetDirectoryName((viewModel.CurrentFile.FileKey as FileSystemInteractions.XmlSerialization.LocalFileKey)?.FilePath) ?? string.Empty;
                }

                // Settings of any other type fail the as-cast and leave the earlier choice in
                // place.
                var previousValue = RenriNia.Settings.LastSaveAsFolder as Dictionary<string, string>;
                if (previousValue != null)
                {
                    if (previousValue.ContainsKey(EldaNix.ApplicationID.ToString()))
                    {
                        var key = previousValue[EldaNix.ApplicationID.ToString()];
                        // A stored folder that no longer exists is ignored.
                        if (Directory.Exists(key))
                        {
                            lastSaveAsFolder = key;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return lastSaveAsFolder;
        }

        /// <summary>
        /// Empty paths are ignored. The write keeps other applications' entries and replaces only
        /// this application's. Exceptions are swallowed, so a failed write leaves the setting
        /// unchanged without notice.
        /// </summary>
        private void SetLastSaveAsFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            try
            {
                RenriNia.ChangeSettings((dynamic setting) =>
                {
                    // The current mapping is read from Settings, but the updated one is written
                    // through the lambda's setting argument.
                    var folderMapping = RenriNia.Settings.LastSaveAsFolder as Dictionary<string, string>;
                    if (folderMapping == null)
                    {
                        folderMapping = new Dictionary<string, string>();
                    }

                    folderMapping[EldaNix.ApplicationID.ToString()] = folderPath;
                    setting.LastSaveAsFolder = folderMapping;

                    return true;
                });
            }
            catch (Exception)
            {
            }

        }

	}
}
