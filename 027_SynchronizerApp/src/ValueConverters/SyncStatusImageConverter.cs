/*
 * Maps a SyncStatus to a status icon loaded by resource name through DPI-aware image loading.
 * Unlisted statuses give null, and non-status input gives DoNothing.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using MiraLor;
    using MiraLor.Utils.ValueConverters;
    using Synchronizer.Core.Synchronization;
    using Synchronizer.FileSystem;
    using SynchronizerApp.UWP;

    /// <summary>
    /// Unlike the brush converters, it has no settable properties: the image names are fixed in
    /// code.
    /// </summary>
    public class SyncStatusImageConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SyncStatus status)
            {
                ImageSource imageSource;

                // This converter caches nothing; each call invokes LoadImage again.
                switch (status)
                {
                    case SyncStatus.Offline:
                        // Offline is shown with the no-connection icon.
                        imageSource = DpiAwareImageTools.LoadImage("StatusNoInternetConnection", "png");
                        break;
                    case SyncStatus.Syncing:                        
                        imageSource = DpiAwareImageTools.LoadImage("StatusSyncing", "png");
                        break;
                    case SyncStatus.UpToDate:
                        imageSource = DpiAwareImageTools.LoadImage("StatusUpToDate", "png");                        
                        break;
                    case SyncStatus.Paused:                        
                        imageSource = DpiAwareImageTools.LoadImage("StatusPaused", "png");
                        break;
                    default:
                        // Null rather than DoNothing, so an unlisted status clears the image
                        // instead of keeping the previous one.
                        imageSource = null;
                        break;
                }

                return imageSource;
            }

            // Non-status input, including null, keeps the image currently shown.
            return Binding.DoNothing;
        }
    }
}
