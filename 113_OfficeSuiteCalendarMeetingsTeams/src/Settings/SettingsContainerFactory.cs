/*
 * Picks which file-backed setting containers to build for a TeamsFlavor. T1 and T1MSIX each get a
 * TeamsSettingsJsonContainer followed by a desktop-config container from the injected
 * ITeatordaNoConfigContainerFactory, both at that flavor's FileLocationConstants paths. Emblem
 * gets a single TMASettingsJsonContainer, the only container given the settings validator. No Load
 * is called here. SettingsBase.SetupSettings loads and appends the returned containers in list
 * order, so each settings JSON container is consulted before its desktop-config container.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Meetings.Teams.Discovery;
using OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    internal class SettingsContainerFactory : ISettingsContainerFactory
    {
        private readonly ITeatordaNoConfigContainerFactory teatordaNoConfigContainerFactory;
        private readonly ITeamsSettingsValidator teamsSettingsValidator;
        private readonly ILogger logger;

        public SettingsContainerFactory(ITeatordaNoConfigContainerFactory teatordaNoConfigContainerFactory, ITeamsSettingsValidator teamsSettingsValidator, ILogger logger)
        {
            this.teatordaNoConfigContainerFactory = teatordaNoConfigContainerFactory;
            this.teamsSettingsValidator = teamsSettingsValidator;
            this.logger = logger;
        }

        public IList<ISettingContainer> GetSettingsContainer(TeamsFlavor teamsFlavor, IReadOnlyDictionary<Setting, SettingItem> defaultSettings, bool useSafeDesktopConfigContainer)
        {
            // A new list is built on every call, so callers never share one.
            List<ISettingContainer> containers = new List<ISettingContainer>();
            switch (teamsFlavor)
            {
                case TeamsFlavor.T1:
                    containers.Add(GetTeamsSettingsJsonContainer(defaultSettings, FileLocationConstants.T1SettingsFilePath));
                    // useSafeDesktopConfigContainer reaches only the desktop-config containers;
                    // the Emblem branch ignores it.
                    containers.Add(GetTeatordaNoConfigContainer(defaultSettings, FileLocationConstants.T1DesktopConfigFilePath, useSafeDesktopConfigContainer));
                    break;
                case TeamsFlavor.T1MSIX:
                    containers.Add(GetTeamsSettingsJsonContainer(defaultSettings, FileLocationConstants.T1MSIXSettingsFilePath));
                    containers.Add(GetTeatordaNoConfigContainer(defaultSettings, FileLocationConstants.T1MSIXDesktopConfigFilePath, useSafeDesktopConfigContainer));            
                    break;
                case TeamsFlavor.Emblem:
                    containers.Add(GetTMASettingsJsonContainer(defaultSettings, FileLocationConstants.TMASettingsFilePath));
                    break;
                // Any other flavor value throws a plain Exception and yields no containers, and
                // SetupContainers lets it propagate.
                default:
                    throw new Exception("Teams Flavor not determined. Settings location not avaiable");
            }
            return containers;
        }

        public ISettingContainer GetTMASettingsJsonContainer(IReadOnlyDictionary<Setting, SettingItem> defaultSettings, string fileLocation)
        {
            return new TMASettingsJsonContainer(defaultSettings, fileLocation, teamsSettingsValidator, logger);
        }
        public ISettingContainer GetTeamsSettingsJsonContainer(IReadOnlyDictionary<Setting, SettingItem> defaultSettings, string fileLocation)
        {
            return new TeamsSettingsJsonContainer(defaultSettings, fileLocation, logger);
        }

        /// <summary>
        /// Delegates entirely to the injected factory, passing the path and flag unchanged.
        /// </summary>
        public ISettingContainer GetTeatordaNoConfigContainer(IReadOnlyDictionary<Setting, SettingItem> defaultSettings, string fileLocation, bool useSafeDesktopConfigContainer)
        {
            return teatordaNoConfigContainerFactory.GetTeatordaNoConfigContainerFactory(defaultSettings, fileLocation, useSafeDesktopConfigContainer);
        }

    }
}
