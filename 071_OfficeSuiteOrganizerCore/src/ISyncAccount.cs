using OfficeSuite.Organizer.Common.EventArguments;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core
{
    /// <summary>
    /// Common interface for accounts that can synchronize with other 
    /// services such as mail or calendar.
    /// </summary>
    public interface ISyncAccount : IAccountBase, IDisposable
    {
        /// <summary>
        /// Raised when the account started or finished its synchronization process
        /// </summary>
        event EventHandler<EventArgs> IsSynchronizingChanged;

        /// <summary>
        /// Raised when an authentication error occurred  
        /// </summary>
        event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

        /// <summary>
        /// Synchronizes with the service.
        /// </summary>
        Task SynchronizeAsync();

        /// <summary>
        /// Indicates if the account is currently synchronizing.
        /// </summary>
        bool IsSynchronizing { get; }

        /// <summary>
        /// Gets the date of the last synchronization with the server.
        /// </summary>
        DateTime? LastSyncDateUtc { get; }

        /// <summary>
        /// Synchronizes folder tree with the server
        /// </summary>
        Task SyncFolderTreeAsync();

        /// <summary>
        /// Used when user changes the username or password.
        /// </summary>
        void UpdateCredentials(string newUserName, string newPassword);

        /// <summary>
        /// Indicates if account uses OAuth.
        /// </summary>
        bool IsOauth { get; }

        /// <summary>
        /// Gets or sets the outgoing server address
        /// </summary>
        string OutgoingServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the outgoing server port
        /// </summary>
        int OutgoingServerPort { get; set; }
    }
}
