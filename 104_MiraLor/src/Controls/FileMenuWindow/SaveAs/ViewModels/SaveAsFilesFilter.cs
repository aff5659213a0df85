/*
 * Decides which entries the local save-as browser shows. Non-hidden directories always pass.
 * Non-hidden files pass when the FileType has the all-files extension or when the name ends with
 * one of its extensions, compared case-insensitively, so "Notes.DOCX" matches ".docx".
 */
using System;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

public class SaveAsFilesFilter
{
    public FileType FileType { get; set; }

    public bool FilterByExtension(object item)
    {
        if (item is FileInfoViewModel fileInfoViewModel && !fileInfoViewModel.IsHidden)
        {
            if (fileInfoViewModel.IsDirectory)
            {
                return true;
            }

            // With an empty extension list, files are hidden even for the all-files type.
            foreach (string extension in FileType.FileExtenstions)
            {
                if (FileType.HasAllFilesExtension || fileInfoViewModel.Name.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
