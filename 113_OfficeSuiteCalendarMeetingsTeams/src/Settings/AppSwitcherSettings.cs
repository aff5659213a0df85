namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// The Teams app switcher file: which Teams client the user chose as default (0 or 1).
    /// </summary>
    internal class AppSwitcherSettings
    {
        public int? defaultTeamsApp;
    }
}
