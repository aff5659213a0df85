/*
 * Cloud file or folder entry that carries its id, owner and shared date, and decides at
 * construction whether it is hidden.
 */
using MiraLor.Cloud;
using System;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using QuareFen.Presentation.FileNames;
using OfficeSuite.BrivoVia.Data;
using FileId = MiraLor.Cloud.FileId;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;

public class CloudFileInfoViewModel: FileInfoViewModel
{
    public CloudFileInfoViewModel(
        FileId fileId,
        string name,
        DateTime dateModified,
        Nullable<DateTime> dateSharedWithMe,
        string ownerName,
        bool directory) : base (directory, dateModified)
    {
        Name = name;
        FileId = fileId;
        OwnerName = ownerName;
        DateSharedWithMe = dateSharedWithMe;

        // Runs after Name is assigned because both checks read it; folders and files use separate
        // hiding rules.
        if (IsDirectory)
        {
            IsHidden = DriveFileInfo.IsHiddenDirectory(Name);
        }
        else
        {
            IsHidden = DriveFileInfo.IsHiddenFile(Name);
        }
    }

    public FileId FileId { get; }
    public string OwnerName { get; }
}
