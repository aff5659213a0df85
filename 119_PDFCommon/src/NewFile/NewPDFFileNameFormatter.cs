/*
 * Builds the n-th candidate name for a new PDF from a base file name: index 1 gives the bare name
 * and any other index gives a numbered copy, always with a .pdf extension.
 */
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using System;
using System.IO;

namespace PDFCommon.NewFile
{
    public class NewPDFFileNameFormatter : IFileNameFormatter
    {
        private readonly string fileName;
        private readonly string extension = ".pdf";

        public NewPDFFileNameFormatter(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("fileName");
            }
            this.fileName = fileName;
        }

        public string Format(int index)
        {
            // Drops any directory and extension: with "Docs/Report.docx", index 1 gives
            // "Report.pdf" and index 3 gives "Report(2).pdf".
            string nameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
            if (index == 1)
            {
                return nameWithoutExt + extension;
            }
            else
            {
                index -= 1;
                return string.Format("{0}({1}){2}", nameWithoutExt, index.ToString(), extension);
            }
        }
    }
}
