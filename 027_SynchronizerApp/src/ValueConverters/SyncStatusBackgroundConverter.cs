/*
 * Maps a SyncStatus to one of three brushes set from XAML, giving a transparent brush for unlisted
 * statuses and DoNothing for non-status input.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;
    using MiraLor.Utils.ValueConverters;
    using Synchronizer.Core.Synchronization;

    public class SyncStatusBackgroundConverter : BaseValueConverter
    {
        /// <summary>
        /// Used for both Offline and Paused. If this brush is left unset, those statuses return
        /// null.
        /// </summary>
        public Brush InActiveBrush { get; set; }

        public Brush SyncingBrush { get; set; }

        public Brush UpToDateBrush { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SyncStatus status)
            {
                Brush brush;

                // Offline and Paused share the inactive brush; only syncing and up-to-date
                // have their own brushes.
                switch (status)
                {
                    case SyncStatus.Offline:
                        brush = this.InActiveBrush;
                        break;
                    case SyncStatus.Syncing:
                        brush = this.SyncingBrush;
                        break;
                    case SyncStatus.UpToDate:
                        brush = this.UpToDateBrush;
                        break;
                    case SyncStatus.Paused:
                        brush = this.InActiveBrush;
                        break;
                    default:
                        // An unlisted status still returns a brush, so the background turns
                        // see-through rather than keeping its previous color.
                        brush = Brushes.Transparent;
                        break;
                }

                return brush;
            }

            // Non-status input, including null, keeps the target's current value.
            return Binding.DoNothing;
        }
    }
}
