/*
 * Looks up one entry in a .resx file and returns either the full path of the file it references or
 * the entry's value as text. The current directory is switched to the .resx folder while reading
 * and restored afterwards.
 */
using System;
using System.IO;
using System.Collections;
using System.Linq;
using OfficeSuite.Calendar.HtmlEditor.Templates;

namespace OfficeSuite.Calendar.HtmlEditor.Utils;

public static class ResXFileRefUtil
{
    public static string GetResXFileRefPath(string resxPath, string resourceKey)
    {
        // resxPath is resolved against the application base directory, not the current directory.
        var resxFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, resxPath);
        string pathResult = null;
        var applicationDirectory = Directory.GetCurrentDirectory();
        var resourcesPath = Path.GetDirectoryName(resxFilePath);
        // Reads with the .resx folder as the current directory, so relative file references
        // resolve from there.
        Directory.SetCurrentDirectory(resourcesPath);
        try
        {
            using (var resxFile = new System.Resources.ResXResourceReader(resxFilePath) { UseResXDataNodes = true })
            {
                // Takes the first entry whose key matches exactly. With no match, the default
                // entry has a null Value, and null is returned.
                var pathAsResource = resxFile.Cast<DictionaryEntry>().ToList().Where(r => r.Key.ToString() == resourceKey).FirstOrDefault();
                pathResult = pathAsResource.Value?.ToString();
                if (pathAsResource.Value is System.Resources.ResXDataNode resxData)
                {
                    // A file reference yields the referenced file name joined to the .resx folder.
                    // An inline node yields its value as a string.
                    pathResult = resxData.FileRef != null
                        ? Path.Combine(resourcesPath, resxData.FileRef.FileName)
                        : resxData.GetValue((System.ComponentModel.Design.ITypeResolutionService)null)?.ToString();
                }
            }
        }
        finally
        {
            // Restored even if reading throws, so the process does not stay in the resource folder.
            Directory.SetCurrentDirectory(applicationDirectory);
        }
        return pathResult;
    }
}
