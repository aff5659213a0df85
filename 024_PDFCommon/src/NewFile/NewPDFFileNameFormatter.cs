/*
 * Produces numbered PDF file names from one base name, dropping any directory and extension and
 * always appending ".pdf".
 */
using System;
using System.IO;

using MiraLor.FileSystemInteractions.NewFileNameFormatters;

namespace PDFCommon.NewFile
{
    public class NewPDFFileNameFormatter : IFileNameFormatter
    {
        private readonly string fileName;

        private readonly string extension = ".pdf";

        public NewPDFFileNameFormatter(string fileName)
        {
            // Null or empty names are rejected here, so Format always has a name to strip.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("fileName");
            }

            this.fileName = fileName;
        }

        public string Format(int index)
        {
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);

            if (index == 1)
            {
                return nameWithoutExtension + extension;
            }

            // The number shown is one less than index: with fileName "Report.docx", index 1 gives
            // "Report.pdf" and index 3 gives "Report(2).pdf".
            return $"{nameWithoutExtension}({--index}){extension}";
        }
    }
}
