namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    /// <summary>
    /// The settings of the whole application, kept in the application store.
    /// </summary>
    public interface IApplicationSettingsService : ISettingsService
    {
    }
}
