/*
 * Builds a read-only key/value container from values under the current user's registry key at
 * RootHive. The constructor walks the full default-settings map and reads a registry value named
 * after each Setting. It converts that value to the runtime type of the setting's default value
 * and stores the result in the inherited settings dictionary. SettingsBase creates one of these in
 * its first constructor and registers it as a lookup container.
 */
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    internal sealed class RegistryContainer : KeyValueContainer
    {
        public static string RootHive => @"Software\Microsoft\Teams\MeetingAddin";

        public static string TeamsHive => @"Software\Microsoft\Office\Teams";

        public static string MSTeamsCommand => @"msteams\shell\open\command";

        public static string MSTeamsURLAssociation => @"SOFTWARE\Microsoft\Windows\Shell\Associations\UrlAssociations\msteams";

        public static string MSTeamsURLAssociationUserChoice => @"SOFTWARE\Microsoft\Windows\Shell\Associations\UrlAssociations\msteams\UserChoice";

        public RegistryContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, ILogger logger)
            : base(allSettings, logger)
        {
            logger.LogDebug($"{nameof(RegistryContainer)}.ctor: Entry");

            // Marked read-only so that SettingsBase.Store passes over this container and writes go
            // to the first writable one.
            IsReadOnly = true;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RootHive))
            {
                // A missing key and a key with no values take the same branch, and both log the
                // same message.
                if (key != null && key.ValueCount > 0)
                {
                    foreach (var item in allSettings.Values)
                    {
                        // The value name is the enum member's name. A value absent from the key
                        // comes back as null and that setting is skipped.
                        object rawValue = key.GetValue(item.Setting.ToString());

                        if (rawValue != null)
                        {
                            try
                            {
                                // ReturnType is the runtime type of the default value. A DWORD 1
                                // with a bool default becomes true through Convert.ChangeType. An
                                // integer for an enum default becomes the matching enum value
                                // through Enum.ToObject.
                                if (item.ReturnType.IsEnum)
                                {
                                    rawValue = Enum.ToObject(item.ReturnType, rawValue);
                                }
                                else
                                {
                                    rawValue = Convert.ChangeType(rawValue, item.ReturnType);
                                }

                                settings[item.Setting] = new SettingItem(item.Setting, rawValue);
                                logger.LogInfo($"{nameof(RegistryContainer)}.ctor: Loaded {item.Setting} from registry. Value ={rawValue}");
                            }
                            catch (Exception ex)
                            {
                                logger.LogError($"{nameof(RegistryContainer)}.ctor: ", ex);
                            }
                        }
                    }
                }
                else
                {
                    logger.LogInfo($"{nameof(RegistryContainer)}.ctor: {RootHive} does not exist. Nothing to read");
                }
            }

            logger.LogDebug($"{nameof(RegistryContainer)}.ctor: Exit");
        }
    }
}
