/*
 * Resolves each Setting by walking an ordered list of setting containers, falling back to defaults
 * read from DefaultValue attributes on the Setting enum members. Containers are loaded and then
 * appended, so lookup order is registration order. The first constructor registers a
 * RegistryContainer at once. SetupContainers appends a KeyValueContainer over the defaults,
 * followed by whatever the factory returns for the current TeamsFlavor. Reads take the first
 * container that holds the setting and returns it without throwing. Store writes only to the first
 * writable container. Cleanup disposes every container, and ClearAllContainers also empties the
 * list.
 */
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Class responsible to look up settings in the setting containers
    /// </summary>
    internal class SettingsBase
    {
        private readonly ILogger logger;
        protected readonly ITeamsState teamsState;
        /// <summary>
        /// Static, so a single dictionary is shared by every SettingsBase and subclass instance.
        /// </summary>
        protected static Dictionary<string, IAppSettings> userSettingsDictionary = new Dictionary<string, IAppSettings>();
        /// <summary>
        /// Filled once per instance by SetupDefaultSettings, and holds only settings whose enum
        /// member carries a DefaultValue attribute. It is both the final fallback for lookups and
        /// the map handed to each container.
        /// </summary>
        private readonly Dictionary<Setting, SettingItem> defaultSettings = new Dictionary<Setting, SettingItem>();
        /// <summary>
        /// Lookup and Store scan from the front, so containers earlier in the list win.
        /// </summary>
        protected IList<ISettingContainer> settingContainers = new List<ISettingContainer>();

        public SettingsBase(ILogger logger, ITeamsState teamsState)
        {
            logger.LogDebug($"{nameof(SettingsBase)}.ctor: Entry");
            this.logger = logger;
            this.teamsState = teamsState;
            SetupDefaultSettings();
            logger.LogInfo($"{nameof(SettingsBase)}.ctor: Loaded {defaultSettings.Count} settings");
            // Loaded synchronously and added before any other container, so registry values are
            // consulted ahead of containers added later through Initialize or AddContainer.
            SetupContainer(new RegistryContainer(defaultSettings, logger));
            logger.LogDebug($"{nameof(SettingsBase)}.ctor: Exit");
        }

        public SettingsBase(IList<ISettingContainer> containers, ILogger logger, ITeamsState teamsState)
        {
            logger.LogDebug($"{nameof(SettingsBase)}.ctor2: Entry");
            this.logger = logger;
            this.teamsState = teamsState;
            SetupDefaultSettings();
            // The caller's list object is used as is. No Load runs on its containers, and
            // containers added later are appended to that same list.
            this.settingContainers = containers;
            logger.LogDebug($"{nameof(SettingsBase)}.ctor2: Exit");
        }

        protected Task Initialize(ISettingsContainerFactory settingsContainerFactory, bool useSafeDesktopConfigContainer)
        {
            return SetupContainers(settingsContainerFactory, useSafeDesktopConfigContainer);
        }

        /// <summary>
        /// Returns AriaCollectorURL Map from Teams settings
        /// </summary>
        public IDictionary<string, string> AriaCollectorUrlMap
        {
            get
            {
                // Expects a JSON object of string pairs such as {"a":"b"}. An empty or whitespace
                // value, or text that fails to parse, yields an empty dictionary. The setting is
                // looked up and parsed again on every get.
                string readAriaCollectorUrlMap = Lookup<string>(Setting.AriaCollectorUrlConfig);
                IDictionary<string, string> aria_collector_url_Map = new Dictionary<string, string>() { };

                if (!string.IsNullOrWhiteSpace(readAriaCollectorUrlMap))
                {
                    try
                    {
                        aria_collector_url_Map = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(readAriaCollectorUrlMap);
                    }
                    catch (Exception e)
                    {
                        logger.LogWarn($"{nameof(SettingsBase)}.{nameof(AriaCollectorUrlMap)}: Read aria collector url config failed with exception: {e}");
                    }
                }

                return aria_collector_url_Map;
            }
        }

        public IList<ISettingContainer> SettingsContainers => this.settingContainers;

        /// <summary>
        /// If the factory throws for an undetermined flavor, the defaults container has already
        /// been added and remains in the list.
        /// </summary>
        public async Task SetupContainers(ISettingsContainerFactory settingsContainerFactory, bool useSafeDesktopConfigContainer)
        {
            // Always add the base/default settings container (Contains default settings)
            await SetupContainerAsync(new KeyValueContainer(defaultSettings, logger));
            // Setup settings based on flavor
            await SetupSettings(settingsContainerFactory, useSafeDesktopConfigContainer);
        }



        protected async Task SetupSettings(ISettingsContainerFactory settingsContainerFactory, bool useSafeDesktopConfigContainer)
        {
            // Each container is awaited before the next, so they are appended in the factory's
            // order.
            foreach (var container in settingsContainerFactory.GetSettingsContainer(teamsState.TeamsFlavor, defaultSettings, useSafeDesktopConfigContainer))
            {
                await SetupContainerAsync(container);
            }
        }

        /// <summary>
        ///    Add a container for Setting Look up.
        /// </summary>
        /// <param name="container">container instance</param>
        internal async Task AddContainer(ISettingContainer container)
        {
            if (container == null)
            {
                logger.LogError($"{nameof(SettingsBase)}.{nameof(AddContainer)}: container cannot be null");
                throw new ArgumentNullException(nameof(container));
            }

            await SetupContainerAsync(container);
        }

        /// <summary>
        ///    Remove all container and clear our containers
        /// </summary>
        internal void ClearAllContainers()
        {
            // Disposes every container before clearing the list, so none is removed undisposed.
            this.Cleanup();
            this.settingContainers.Clear();
        }

        /// <summary>
        /// Clean up the containers
        /// </summary>
        public void Cleanup()
        {
            foreach (var container in settingContainers)
            {
                this.CleanupContainer(container);
            }
        }

        /// <summary>
        /// Clean up the container
        /// </summary>
        /// <param name="container">any instance of ISettingsContainer</param>
        /// <returns>void</returns>
        private void CleanupContainer(ISettingContainer container)
        {
            logger.LogInfo($"{nameof(SettingsBase)}.{nameof(CleanupContainer)}: Cleaning up container {container?.GetType()}");
            logger.LogDebug($"{nameof(SettingsBase)}.{nameof(CleanupContainer)}: Unregistering {Setting.TeamsUserRemovedFromSettingsFile}");
            container.Dispose();
        }

        /// <summary>
        /// Look up in the settings
        /// </summary>
        /// <param name="setting">The <see cref="Setting"/> to look for</param>
        /// <returns>value of the setting</returns>
        protected T Lookup<T>(Setting setting)
        {
            bool isSettingFound = false;
            T settingValue = default;

            // The first container that both reports the setting and returns it without throwing
            // wins. A throwing Get is logged, and the scan continues with the next container.
            foreach (var container in settingContainers)
            {
                if (container.Contains(setting))
                {
                    try
                    {
                        settingValue = container.Get<T>(setting);

                        isSettingFound = true;

                        logger.LogDebug($"{nameof(SettingsBase)}.{nameof(Lookup)}: Found {setting} setting in {container.GetType()}, Value={settingValue}");

                        break;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{nameof(SettingsBase)}.{nameof(Lookup)}", ex);
                    }
                }
            }

            // Reached when no container supplied the value. A setting skipped by
            // SetupDefaultSettings is absent here, so the indexer throws KeyNotFoundException. The
            // cast throws InvalidCastException when T differs from the default's type, for example
            // asking for int when the default is a bool.
            if (!isSettingFound)
            {

                settingValue = (T)this.defaultSettings[setting].Value;
                logger.LogDebug($"{nameof(SettingsBase)}.{nameof(Lookup)}: Returning default value {settingValue} for {setting} setting");
            }

            return settingValue;
        }

        /// <summary>
        /// Lookup Setting value for user.
        /// </summary>
        protected T LookupSettingForUser<T>(Setting setting, string oid)
        {
            bool isSettingFound = false;

            T settingValue = default;
            foreach (var container in settingContainers)
            {
                // Only a RegistryContainer is asked for a plain, non-user value. Every other
                // container is consulted solely through the per-user check below.
                if (container is RegistryContainer && container.Contains(setting))
                {
                    try
                    {
                        // This is not user specific. Registry values are read from the root key @"Software\Microsoft\Teams\MeetingAddin"
                        settingValue = container.Get<T>(setting);

                        isSettingFound = true;

                        logger.LogDebug($"{nameof(SettingsBase)}.{nameof(LookupSettingForUser)}: Found {setting} setting in {container.GetType()}, Value={settingValue}");

                        break;
                    }
                    catch(Exception ex)
                    {
                        logger.LogWarn($"{nameof(SettingsBase)}.{nameof(LookupSettingForUser)}: Failed to get value for setting {setting} from container {container}.", ex);
                    }
                }
                // Runs for every container, including the registry one when its plain read missed
                // or threw. A value found in an earlier container beats per-user values in later
                // containers.
                if (container.ContainsSettingForUser(setting, oid))
                {
                    try
                    {
                        settingValue = container.GetSettingForUser<T>(setting, oid);

                        isSettingFound = true;

                        logger.LogDebug($"{nameof(SettingsBase)}.{nameof(LookupSettingForUser)}: Found {setting} setting in {container.GetType()}, Value={settingValue} user={oid}");

                        break;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{nameof(SettingsBase)}.{nameof(LookupSettingForUser)}", ex);
                    }
                }
            }

            // Same fallback and failure cases as in Lookup.
            if (!isSettingFound)
            {
                settingValue = (T)defaultSettings[setting].Value;
                logger.LogDebug($"{nameof(SettingsBase)}.{nameof(LookupSettingForUser)}: Returning default value {settingValue} for {setting} setting");
            }

            return settingValue;
        }


        /// <summary>
        /// Stores the setting in the first writable container
        /// </summary>
        /// <param name="setting">Setting to Store</param>
        /// <param name="value">Value to Store</param>
        protected void Store<T>(Setting setting, T value)
        {
            logger.LogDebug($"{nameof(SettingsBase)}.Store: Entry");

            // Scans in list order, passing over read-only containers such as RegistryContainer.
            // With no writable container, the value is dropped and only the entry and exit are
            // logged.
            foreach (var container in this.settingContainers)
            {
                if(!container.IsReadOnly)
                {
                    logger.LogInfo($"{nameof(SettingsBase)}.{nameof(Store)}: Storing {setting} setting with value {value}");

                    container.Add(setting, value);

                    break;
                }
            }
            
            logger.LogDebug($"{nameof(SettingsBase)}.Store: Exit");
        }

        protected void SetupContainer(ISettingContainer container)
        {
            // Load runs before the add, so a container whose Load throws never joins the list;
            // SetupContainerAsync keeps the same order.
            container.Load();
            settingContainers.Add(container);
        }

        protected async Task SetupContainerAsync(ISettingContainer container)
        {
            await container.LoadAsync();
            settingContainers.Add(container);
        }

        private void SetupDefaultSettings()
        {
            // Reads each enum member's DefaultValue attribute by reflection. A member marked
            // DefaultValue(false) yields a bool default, which also fixes the type
            // RegistryContainer converts registry values to. A member without the attribute is
            // logged and skipped. A DefaultValue of null makes SettingItem throw, which fails the
            // constructor.
            foreach (Setting setting in Enum.GetValues(typeof(Setting)).Cast<Setting>())
            {
                DefaultValueAttribute defaultValueAttribute = setting.GetType().GetMember(setting.ToString()).FirstOrDefault().GetCustomAttribute<DefaultValueAttribute>();

                if (defaultValueAttribute == null)
                {
                    logger.LogError($"{nameof(SettingsBase)}.{nameof(SetupDefaultSettings)}: {setting} has no default value. Skipping");
                    continue;
                }

                SettingItem settingItem = new SettingItem(setting, defaultValueAttribute.Value);

                defaultSettings[setting] = settingItem;
            }
        }
    }
}
