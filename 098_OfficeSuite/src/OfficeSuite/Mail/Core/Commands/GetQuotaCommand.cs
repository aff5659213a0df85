using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Asks the server for the account's storage quota.
    /// </summary>
    public class GetQuotaCommand : ICommand<Quota>
    {
    }
}
