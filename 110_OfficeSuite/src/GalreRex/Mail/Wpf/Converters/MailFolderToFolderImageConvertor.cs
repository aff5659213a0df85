using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Converters
{
    /// <summary>
    /// A converter that returns FolderType folder/inbox/trash/archive images
    /// </summary>
    public class MailFolderToFolderImageConvertor : IValueConverter
    {
        /// <summary>
        /// Determines whether selected version of the image should be loaded.
        /// </summary>
        public bool SelectedState { get; set; }
        /// <summary>
        /// Uset to create dictionary map between folder types and folder images.
        /// </summary>
        private Dictionary<FolderType, string> imageMap = new Dictionary<FolderType, string>
        {
            {FolderType.Inbox, "inbox_grey"},
            {FolderType.Trash, "trash_grey"},
            {FolderType.Archive, "archive_grey"},
            {FolderType.Sent, "sent_grey"},
            {FolderType.Junk, "slash_grey"},
            {FolderType.Drafts, "drafts_grey"},
            {FolderType.Normal, "folder_grey"}
        };

        /// <summary>
        /// Uset to create dictionary map between folder types and selected folder images.
        /// </summary>
        private Dictionary<FolderType, string> selectedImageMap = new Dictionary<FolderType, string>
        {
            {FolderType.Inbox, "inbox_blue"},
            {FolderType.Trash, "trash_blue"},
            {FolderType.Archive, "archive_blue"},
            {FolderType.Sent, "sent_blue"},
            {FolderType.Junk, "slash_blue"},
            {FolderType.Drafts, "drafts_blue"},
            {FolderType.Normal, "folder_blue"}
        };

        /// <summary>
        /// The ConverterParameter must be an IImageLoader. Otherwise null is returned and no image
        /// is loaded.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null or non-FolderType value throws instead of
            // returning null.
            FolderType folderType = (FolderType)value;

            if (parameter is IImageLoader loader)
            {
                string path = GetImage(folderType);

                // This guards against map entries set to empty. Every current entry is non-empty.
                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }

                return loader.LoadImage(path);
            }

            return null;
        }

        /// <summary>
        /// Uses grey/selected image map to find the proper image for corresponding folder type.
        /// </summary>
        /// <param name="folderType">Folder for wich to look for the image.</param>
        /// <returns>Path to the image.</returns>
        private string GetImage(FolderType folderType)
        {
            string path = string.Empty;
            Dictionary<FolderType, string> map = GetImageMap();
            // The indexer throws KeyNotFoundException for a FolderType missing from the map, so a
            // new folder type needs an entry in both maps.
            path = map[folderType];

            return path;
        }

        /// <summary>
        /// The value is returned unchanged because no image-to-folder mapping exists.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// SelectedState is read on every conversion, so one instance gives grey or blue images
        /// depending on its value at that moment.
        /// </summary>
        private Dictionary<FolderType, string> GetImageMap()
        {
            if (!SelectedState)
            {
                return imageMap;
            }
            else
            {
                return selectedImageMap;
            }
        }
    }
}
