namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// The service whose audience a token is requested for.
    /// </summary>
    internal enum AudienceUrlType
    {
        SchedulerService,
        MiddleTier,
        ArtifactsService,
    }
}
