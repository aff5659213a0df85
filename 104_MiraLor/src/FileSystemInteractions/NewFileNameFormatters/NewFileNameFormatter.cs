/*
 * Makes numbered variants of a new file name from a base name and an extension.
 */
using System;
using System.IO;

namespace MiraLor.FileSystemInteractions.NewFileNameFormatters
{
    public class NewFileNameFormatter : IFileNameFormatter
    {
        protected string fileName;
        protected string extension;

        public NewFileNameFormatter(string fileName, string extension)
        {
            // Empty and null values are both rejected, so Format always has a name and an
            // extension to work with.
            if (string.IsNullOrEmpty(fileName)) { throw new ArgumentException(nameof(fileName)); }
            if (string.IsNullOrEmpty(extension)) { throw new ArgumentException(nameof(extension)); }

            this.fileName = fileName;
            this.extension = extension;
        }

        public virtual string Format(int index)
        {
            // Drops both directory and extension, then adds the stored extension as given. For
            // example, "docs\Report.docx" with ".docx" and index 2 gives "Report 2.docx".
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            return $"{fileNameWithoutExtension} {index}{extension}";
        }
    }
}
