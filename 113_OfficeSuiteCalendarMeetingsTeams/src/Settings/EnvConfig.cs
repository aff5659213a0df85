namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// The environment file of the Teams client: its environment, ring and version, with the
    /// add-in settings.
    /// </summary>
    internal class EnvConfig
    {
        public string Environment { get; set; }

        public string Ring { get; set; }

        public string Version { get; set; }

        public OutlookAddinSettings Settings { get; set; }

        public override string ToString() => $"Environment={Environment}, Ring={Ring}, Version={Version}";
    }
}
