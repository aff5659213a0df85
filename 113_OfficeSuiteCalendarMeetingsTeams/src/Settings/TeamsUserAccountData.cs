namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using OfficeSuite.Calendar.Meetings.Teams.Interfaces;

    internal class TeamsUserAccountData : IUserAccountData
    {
        public TeamsUserAccountData(string id, string name, IAppSettings settings)
        {
            Id = id;
            Name = name;
            this.Settings = settings;
        }

        /// <inheritdoc />
        public string Id { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public IAppSettings Settings { get; }

        /// <summary>
        /// Id takes TeamsUserOID and Name takes TeamsUserUpn from the given settings, and the same
        /// settings object is exposed as Settings.
        /// </summary>
        public static IUserAccountData Create(IAppSettings appSettings, bool isPrimaryUser = false)
        {
            return new TeamsUserAccountData(appSettings.TeamsUserOID, appSettings.TeamsUserUpn, appSettings);
        }
    }
}
