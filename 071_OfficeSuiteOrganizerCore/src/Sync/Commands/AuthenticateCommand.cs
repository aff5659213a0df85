using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Organizer.Core.Sync.Commands
{
    /// <summary>
    /// Command for authenticating
    /// </summary>
    public class AuthenticateCommand : ICommand
    { }
}
