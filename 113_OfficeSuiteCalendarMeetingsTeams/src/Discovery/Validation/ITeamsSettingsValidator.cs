namespace OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation
{
    using OfficeSuite.Calendar.Meetings.Teams.Settings;

    /// <summary>
    /// The Teams settings validator
    /// </summary>
    internal interface ITeamsSettingsValidator
    {
        /// <summary>
        /// Performs the Teams settings validations
        /// </summary>
        /// <param name="settings">TMASettingsConfig settings</param>
        /// <param name="defaultTeamsApp">UMO Default Teams app</param>
        /// <param name="shouldValidateActiveClient">Should validate Active Client ?</param>
        /// <returns>Returns settings validation result <see cref="TeamsSettingsValidationResult"/></returns>
        TeamsSettingsValidationResult Validate(TMASettingsConfig settings, int? defaultTeamsApp, bool shouldValidateActiveClient = true);
    }
}
