/*
 * Picks a folder icon for a folder type and loads it through the IImageLoader passed as the
 * converter parameter. SelectedState chooses between the blue set and the grey set, so the colour
 * depends on the instance's setting and not on the bound value. Without a loader the result is
 * null.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;

public class MailFolderToFolderImageConvertor : IValueConverter
{
    /// <summary>
    /// This is a plain property, so changing it affects only conversions made afterwards.
    /// </summary>
    public bool SelectedState { get; set; }

    /// <summary>
    /// Every value in both maps is non-empty, so the empty check in Convert never fires for a
    /// listed FolderType. An unlisted FolderType throws KeyNotFoundException.
    /// </summary>
    private Dictionary<FolderType, string> imageMap = new Dictionary<FolderType, string>
        {
            { FolderType.Inbox, "inbox_grey" },
            { FolderType.Trash, "trash_grey" },
            { FolderType.Archive, "archive_grey" },
            { FolderType.Sent, "sent_grey" },
            { FolderType.Junk, "slash_grey" },
            { FolderType.Drafts, "drafts_grey" },
            { FolderType.Normal, "folder_grey" },
        };

    private Dictionary<FolderType, string> selectedImageMap = new Dictionary<FolderType, string>
        {
            { FolderType.Inbox, "inbox_blue" },
            { FolderType.Trash, "trash_blue" },
            { FolderType.Archive, "archive_blue" },
            { FolderType.Sent, "sent_blue" },
            { FolderType.Junk, "slash_blue" },
            { FolderType.Drafts, "drafts_blue" },
            { FolderType.Normal, "folder_blue" },
        };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Example: FolderType.Sent with SelectedState true loads "sent_blue".
        var folderType = (FolderType)value;

        var imageLoader = parameter as OfficeSuite.Framework.Wpf.IImageLoader;
        if (imageLoader != null)
        {
            var image = this.GetImage(folderType);
            if (string.IsNullOrEmpty(image))
            {
                return null;
            }

            return imageLoader.LoadImage(image);
        }

        return null;
    }

    private string GetImage(FolderType folderType)
    {
        var image = string.Empty;

        var imageMap = this.GetImageMap();
        return imageMap[folderType];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }

    private Dictionary<FolderType, string> GetImageMap()
    {
        if (this.SelectedState)
        {
            return this.selectedImageMap;
        }

        return this.imageMap;
    }
}
