/*
 * Produces unique temporary file paths under a named subfolder of the system temp directory, one
 * subfolder for PDF and one for iWork, creating that folder on demand.
 */
using System;
using System.IO;

namespace MiraLor.Utils.FilesConversion
{
    internal class TempData
    {
        public string GetPDFTempFilePath(string extension)
        {
            return GetTempDocument("PDF", extension);
        }

        public string GetiWorkTempFilePath(string extension)
        {
            return GetTempDocument("iWork", extension);
        }

        private string GetTempDocument(string tempFolderPath, string exportFileExtension)
        {
            String tempFolder = Path.Combine(Path.GetTempPath(), tempFolderPath);
            try
            {
                if (!Directory.Exists(tempFolder))
                    Directory.CreateDirectory(tempFolder);
            }
            catch
            {
            }

            // A fresh GUID names each file, and no file is created. The extension is appended
            // after a dot as passed, so one with a leading dot yields two dots.
            return Path.Combine(tempFolder, Guid.NewGuid() + "." + exportFileExtension);
        }
    }
}
