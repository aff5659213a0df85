/*
 * Lazily creates and caches three process-wide JSON settings objects, each built on first access
 * with a new Logger and a fixed file path. When the common settings are first built and the older
 * shared settings data file exists, its author values are copied in, guarded by a migration
 * version number. Dispose releases whichever objects were created, once.
 */
using System.IO;
using QuareFen.Configuration;
using MiraLor.Logging;
using MiraLor.Utils.SharedSettings;

namespace MiraLor.Settings
{
    public static class OfficeSuiteConfiguration
    {
        private static bool disposed;
        private static bool moduleInitialized;

        private static IJsonSettings<IOfficeSuiteSettings> common;
        private static IJsonSettings<IOldDialogSettings> dialogSettings;
        private static IJsonSettings<IModuleSettings> module;

        public static IJsonSettings<IOfficeSuiteSettings> Common
        {
            get
            {
                if (common == null)
                {
                    common = new OfficeSuiteSettings(new Logger(), PathConstants.SharedSettingFile);

                    string oldPath = PathConstants.SharedSettingDataFile;
                    // This runs on every first access while the old file exists; the version check
                    // in MigrateCommonSettings makes later runs do nothing.
                    if (File.Exists(oldPath))
                    {
                        var oldSettings = new SharedSettings(oldPath);
                        MigrateCommonSettings(common, oldSettings);
                    }
                }

                return common;
            }
        }

        public static IJsonSettings<IOldDialogSettings> DialogSettings
        {
            get
            {
                if (dialogSettings == null)
                    dialogSettings = new DialogSettings(new Logger(), PathConstants.DialogSettingFile);

                return dialogSettings;
            }
        }

        public static IJsonSettings<IModuleSettings> Module
        {
            get
            {
                // Don't use `if (module == null)`, 
                // as the Module can be initialized with `null`, 
                // and we still don't want to re-initialize it.
                if (!moduleInitialized)
                {
                    module = new ModuleSettings(new Logger(), RenriNia.JsonModuleSettingsPath);
                    moduleInitialized = true;
                }
                return module;
            }
        }

        public static void Dispose()
        {
            if (!disposed)
            {
                // Setting the flag first makes repeat calls no-ops; properties never read are
                // still null and are skipped.
                disposed = true;

                common?.Dispose();
                module?.Dispose();
                dialogSettings?.Dispose();
            }
        }

        /// <summary>
        /// dynamicSettings is typed dynamic, so Display.Author members resolve at runtime, and a
        /// missing member throws only when reached.
        /// </summary>
        private static void MigrateCommonSettings(IJsonSettings<IOfficeSuiteSettings> common, dynamic dynamicSettings)
        {
            // This read-only check skips opening the settings for editing once migration is done.
            if (common.ReadOnly.MigrateVersion >= 1)
                return;

            common.Open(s =>
            {
                // The version is checked again on the instance being edited.
                if (s.MigrateVersion == 0)
                {
                    IOldAuthorSettings sAuthor = s.Display.Author;
                    sAuthor.DefaultAuthor = dynamicSettings.Display.Author.DefaultAuthor;
                    IOldAuthorSettings dAuthor = s.Display.Author;
                    dAuthor.CustomAuthorName = dynamicSettings.Display.Author.CustomAuthorName;

                    // Version 1 makes the early return above skip migration on later starts.
                    s.MigrateVersion = 1;
                }
            });
        }
    }
}
