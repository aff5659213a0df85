/*
 * Serves localized dialog and error strings through static properties that each load their text
 * once and cache it. On the first read, a property finds its private field null, copies the
 * resource value into it, and returns it. Later reads return the stored field without going back
 * to the resource class. Because the cache is never cleared, text read once stays fixed for the
 * process, even if the resource would later give a different value. Most strings come from
 * DriveStrings, but the generic error text comes from a shared resource set.
 */
using Synchronizer.Localization.Resources;

namespace SynchronizerApp.ViewModels
{
    public static class LocalizationMessages
    {
        /// <summary>
        /// Each cache field starts null, which means the text has not been loaded yet; the property
        /// getters are the only code that assigns these fields.
        /// </summary>
        private static string syncFolderCorruptedMessage;
        private static string syncFolderCorruptedTitle;
        private static string syncFolderOpenFailed;
        private static string messageTitle;
        private static string genericErrorMessage;
        private static string noAccessToRootFolderQuestion;
        private static string missingRootFolderQuestion;

        public static string SyncFolderCorruptedMessage
        {
            get
            {
                // The null test both triggers the first load and skips later ones; if the resource
                // itself returns null, the lookup is repeated on the next read.
                if (syncFolderCorruptedMessage == null)
                {
                    syncFolderCorruptedMessage = DriveStrings.OSS_SyncFolderCorruptedMessage;
                }

                return syncFolderCorruptedMessage;
            }
        }

        public static string SyncFolderCorruptedTitle
        {
            get
            {
                if (syncFolderCorruptedTitle == null)
                {
                    syncFolderCorruptedTitle = DriveStrings.OSS_SyncFolderCorruptedTitle;
                }

                return syncFolderCorruptedTitle;
            }
        }

        public static string SyncFolderOpenFailed
        {
            get
            {
                if (syncFolderOpenFailed == null)
                {
                    syncFolderOpenFailed = DriveStrings.OSS_SyncFolderOpenFailed;
                }

                return syncFolderOpenFailed;
            }
        }

        public static string MessageTitle
        {
            get
            {
                if (messageTitle == null)
                {
                    messageTitle = DriveStrings.OSS_MessageBoxTitle;
                }

                return messageTitle;
            }
        }

        public static string GenericErrorMessage
        {
            get
            {
                if (genericErrorMessage == null)
                {
                    // Unlike its siblings, this text comes from the shared string set rather than
                    // the drive-specific one.
                    genericErrorMessage = QuareFen.Localization.Resources.SharedStrings.OSM_GenericErrorMessage;
                }

                return genericErrorMessage;
            }
        }

        public static string NoAccessToRootFolderQuestion
        {
            get
            {
                if (noAccessToRootFolderQuestion == null)
                {
                    noAccessToRootFolderQuestion = DriveStrings.OSS_NoAccessToRootFolderQuestion;
                }

                return noAccessToRootFolderQuestion;
            }
        }

        public static string MissingRootFolderQuestion
        {
            get
            {
                if (missingRootFolderQuestion == null)
                {
                    missingRootFolderQuestion = DriveStrings.OSS_MissingRootFolderQuestion;
                }

                return missingRootFolderQuestion;
            }
        }
    }
}
