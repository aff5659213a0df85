/*
 * Newtonsoft.Json model of the tma settings document. Each public field maps to the snake-case
 * JSON key in its attribute, and tma_ecs_settings is keyed by user oid, which
 * TMASettingsJsonContainer uses to look up each primary and active user's block.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{

    using System.Collections.Generic;

    internal class TMASettingsConfig
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "default_teams_app")]
        public string defaultTeamsApp;

        [Newtonsoft.Json.JsonProperty(PropertyName = "version")]
        public string version;

        [Newtonsoft.Json.JsonProperty(PropertyName = "primary_user")]
        public UserAccounts primaryUsers;

        [Newtonsoft.Json.JsonProperty(PropertyName = "active_users")]
        public UserAccounts activeUsers;

        [Newtonsoft.Json.JsonProperty(PropertyName = "desktop_config")]
        public DesktopConfig desktopConfig;

        [Newtonsoft.Json.JsonProperty(PropertyName = "tma_ecs_settings")]
        public Dictionary<string, OutlookAddinSettings> tmaEcsSettings;

    }
}
