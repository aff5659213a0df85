namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    /// <summary>
    /// The settings of one account, kept in its account settings store.
    /// </summary>
    public interface IAccountSettingsService : ISettingsService
    {
    }
}
