using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Mail.Core.Imap;

/// <summary>
/// Encapsulates the account level command type container and
/// all folder-level synchronization folder containers (ISP).
/// </summary>
internal class WorkerCancellationContext
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WorkerCancellationContext"/> class.
    /// </summary>
    /// <param name="accountCommandsContainer">The account-level command types container.</param>
    /// <param name="synchronizationFolders">The folder-level synchronization folders container.</param>
    public WorkerCancellationContext(
        ICommandTypesContainer accountCommandsContainer,
        ISynchronizationFolders synchronizationFolders)
    {
        AccountCommandsContainer = accountCommandsContainer;
        SynchronizationFolders = synchronizationFolders;
    }

    /// <summary>
    /// Gets the account-level command types container.
    /// </summary>
    public ICommandTypesContainer AccountCommandsContainer { get; }

    /// <summary>
    /// Gets the folder-level synchronization folders container.
    /// </summary>
    public ISynchronizationFolders SynchronizationFolders { get; }
}
