using System;
using System.Collections.Generic;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

/// <summary>
/// Decides which entries the Open screen's browsers show, from the open dialog's filter
/// ("Description|*.ext1;*.ext2|All files|*.*").
/// </summary>
public class OpenFilesFilter
{
    private readonly List<string> patterns = new List<string>();

    public OpenFilesFilter(string fileFilter)
    {
        // The patterns stand in every second part of the filter, after each description.
        string[] parts = (fileFilter ?? string.Empty).Split('|');
        for (int i = 1; i < parts.Length; i += 2)
        {
            foreach (string pattern in parts[i].Split(';'))
            {
                string trimmed = pattern.Trim();
                if (trimmed.Length > 0)
                {
                    patterns.Add(trimmed.TrimStart('*'));
                }
            }
        }
    }

    public bool FilterByExtension(object item)
    {
        // Hidden entries are never shown, and directories are always shown so the user can
        // navigate.
        if (item is FileInfoViewModel fileInfoViewModel && !fileInfoViewModel.IsHidden)
        {
            if (fileInfoViewModel.IsDirectory)
            {
                return true;
            }

            foreach (string extension in patterns)
            {
                if (extension == ".*" || fileInfoViewModel.Name.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
