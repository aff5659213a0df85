/*
 * Loads a template's preview PNGs and its title and description from the folder that holds the
 * template file, logging a release message when either can't be loaded. Both lookups go through
 * GetTemplateDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuareFen.Logging;

namespace MiraLor.ViewModels;

public record TemplateInfo(string Title, string Description);

internal class TemplateMetadataProvider
{
    public bool TryGetTemplatePngFiles(string templateFilePath, out IEnumerable<string> pngFiles)
    {
        string template = Path.GetFileName(templateFilePath);

        // Returns every PNG in that folder, whatever its name.
        string[] pngFilePaths = Directory.GetFiles(GetTemplateDir(templateFilePath), "*.png");
        if (pngFilePaths.Length > 0)
        {
            pngFiles = pngFilePaths;
            return true;
        }

        Log.WriteRelease(nameof(TemplateMetadataProvider), $"Could not load template pages for template {template}");

        pngFiles = null;
        return false;
    }

    public bool TryGetTemplateDescription(string templateFilePath, out TemplateInfo info)
    {
        // With no .txt file this is null, and File.Exists returns false, so the method fails
        // without logging.
        string file = Directory.GetFiles(GetTemplateDir(templateFilePath)).Where(f => f.EndsWith(".txt")).FirstOrDefault();
        if (File.Exists(file))
        {
            var lines = File.ReadAllLines(file);
            // At least two lines are needed. For three lines, the first becomes the title and the
            // other two are joined with a newline.
            if (lines.Length > 1)
            {
                string title = lines[0];
                string description = string.Join(Environment.NewLine, lines.Skip(1).ToArray());
                info = new TemplateInfo(title, description);
                return true;
            }

            Log.WriteRelease(nameof(TemplateMetadataProvider), $"Wrong template description format in file {file}");
        }

        info = null;
        return false;
    }

    private string GetTemplateDir(string templateFilePath) => Directory.GetParent(templateFilePath).FullName;
}
