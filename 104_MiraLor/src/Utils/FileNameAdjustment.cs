/*
 * Finds a file name not yet used in a directory by adding a numbered suffix, keeping the whole
 * name within 255 characters.
 */
using System.IO;

namespace MiraLor.Utils;

public static class FileNameAdjustment
{
    private const int MaxAdjustedFileNamesCount = 999;
    public static string AddPostfix(string name, string path)
    {
        int i = 1;
        string extension = Path.GetExtension(name);
        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(name);

        // Candidates run from 1 to 998. With "report.pdf" taken, "report (1).pdf" is checked, then
        // "report (2).pdf", and the first one not on disk is returned; past 998 it throws.
        while (i < MaxAdjustedFileNamesCount)
        {
            string escapedAdjustedName = GetEscapedFileName(fileNameWithoutExtension, i, extension);
            string adjustedFilePath = Path.Combine(path, escapedAdjustedName);
            if (!File.Exists(adjustedFilePath))
            {
                return escapedAdjustedName;
            }

            i++;
        }

        throw new InvalidOperationException("Too many files with same name adjusted");
    }

    private static string GetEscapedFileName(string fileNameWithoutExtension, int escapeIndex, string extension)
    {
        string fileName = $"{fileNameWithoutExtension} ({escapeIndex})";
        var fullLength = fileName.Length + extension.Length;
        // For example, a 250-character base with " (3)" and ".pdf" totals 258, so the base is cut
        // by 3 to reach 255.
        if (fullLength > 255)
        {
            var exceededLength = fullLength - 255;
            fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - exceededLength);
            fileName = $"{fileNameWithoutExtension} ({escapeIndex})";
        }

        return fileName + extension;
    }
}
