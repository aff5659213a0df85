/*
 * Maps a recent-file view model to a moniker name by its runtime type; for cloud files, the name
 * depends on whether the file is shared.
 */
using System;
using System.Globalization;
using QuareFen.Presentation.RecentFiles;
using MiraLor.RecentFiles.ViewModels;

namespace MiraLor.Utils.ValueConverters;

public class RecentFileToMonikerConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        switch (value)
        {
            case RecentSharedLinkViewModel:
                return "SharedFile";
            case RecentLocalFileViewModel:
                return "RecentFileLocalFolder";
            case RecentCloudFileViewModel cloudItem:
                return cloudItem.IsShared ? "RecentFileSharedFile" : "RecentFileTelrezo";

            // Null and any other type give an empty string, not Binding.DoNothing.
            default:
                return string.Empty;
        }
    }
}
