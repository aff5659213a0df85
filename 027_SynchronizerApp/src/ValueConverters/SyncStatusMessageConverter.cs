/*
 * Builds the localized status text from two bound values: a SyncStatus and, for syncing, the list
 * of pending files. While syncing, the text is a generic message, the single pending entry, or the
 * pending count, depending on how many entries the list holds. Every other listed status maps to
 * one fixed string.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using MiraLor.Utils.ValueConverters;
    using Synchronizer.Core.Synchronization;
    using Synchronizer.Storage;
    using OfficeSuite.Localization;

    public class SyncStatusMessageConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs exactly two values with a SyncStatus first; the second may be anything and is
            // read only while syncing.
            if (values.Length == 2 && values[0] is SyncStatus status)
            {
                string messageParameter;

                switch (status)
                {
                    case SyncStatus.Offline:
                        messageParameter = LocalizersRegistry.Localize("OSS_StatusNoConnection");
                        break;
                    case SyncStatus.Syncing:
                        // A second value that is not an IReadOnlyList<string> is treated like an
                        // empty list and shows the generic syncing text.
                        if (!(values[1] is IReadOnlyList<string> pendingFiles) || pendingFiles.Count == 0)
                        {
                            messageParameter = LocalizersRegistry.Localize("OSS_StatusSyncing");
                        }
                        else if (pendingFiles.Count == 1)
                        {
                            // The single entry's text is inserted into the format unchanged.
                            messageParameter = string.Format(LocalizersRegistry.Localize("OSS_StatusPendingFile"), pendingFiles.First());
                        }
                        else
                        {
                            // Example: three pending entries put 3 into the plural format.
                            messageParameter = string.Format(LocalizersRegistry.Localize("OSS_StatusPendingFiles"), pendingFiles.Count);
                        }

                        break;
                    case SyncStatus.UpToDate:
                        messageParameter = LocalizersRegistry.Localize("OSS_StatusUpToDate");
                        break;
                    case SyncStatus.Paused:
                        messageParameter = LocalizersRegistry.Localize("OSS_StatusPaused");
                        break;
                    default:
                        // An empty string rather than DoNothing, so an unlisted status blanks the
                        // text.
                        messageParameter = string.Empty;
                        break;
                }

                return messageParameter;
            }

            return Binding.DoNothing;
        }
    }
}
