/*
 * Returns a path for an attachment copy inside a new, uniquely named folder under the user's temp
 * directory. Only the file-name part of the input is kept.
 */
using System;
using System.IO;

namespace MiraLor.Utils.EmailAttachment
{
    /// <summary>
    /// Class which returns properly formated email attachment file name and temporary directory.
    /// </summary>
    public static class AttachmentFileName
    {
        /// <summary>
        /// Gets temp file name.
        /// </summary>
        /// <param name="fileName">File name from FieldName in documentproperties.</param>
        /// <returns>String file name.</returns>
        public static string GetTempDocumentFileName(string fileName)
        {
            // An empty string is returned on any failure, so callers must check for it before
            // writing.
            string result = string.Empty;

            try
            {
                // Path.GetFileName drops directory parts, so "..\\docs\\report.docx" becomes
                // "report.docx" inside the new folder.
                result = Path.Combine(GetTemporaryDirectory(), Path.GetFileName(fileName));
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Creates dinamically generated temporary directory.
        /// </summary>
        /// <returns>Directory path.</returns>
        private static string GetTemporaryDirectory()
        {
            string tempDirectory;
            do
            {
                // Random names are retried until neither a file nor a directory with that name
                // exists.
                tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            while (File.Exists(tempDirectory) || Directory.Exists(tempDirectory));

            // Each call creates a new directory, and nothing here deletes it afterwards.
            Directory.CreateDirectory(tempDirectory);

            return tempDirectory;
        }

        private static string GetANSIFileName(string filename)
        {
            string finalName = Path.GetFileNameWithoutExtension(filename);
            bool containsLetterOrNumber = false;
            for (int i = 0; i < finalName.Length; i++)
            {
                if (!IsASCII(finalName[i]))
                {
                    finalName = finalName.Replace(finalName[i].ToString(), "_");
                }
                else
                {
                    if (char.IsLetterOrDigit(finalName[i]))
                        containsLetterOrNumber = true;
                }
            }
            if (!containsLetterOrNumber)
                finalName = "AttachedDocument" + Path.GetExtension(filename);
            else
                finalName += Path.GetExtension(filename);
            return finalName;
        }

        private static bool IsASCII(char ch)
        {
            return ch <= 127;
        }

    }
}
