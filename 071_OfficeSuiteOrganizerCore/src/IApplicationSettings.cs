using System;

namespace OfficeSuite.Organizer.Core
{
    /// <summary>
    /// Persisted settings that apply to the whole application.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>
        /// UTC time of the last mail operation that succeeded. The member name is used as it
        /// stands, so renaming it breaks every implementer.
        /// </summary>
        DateTime LastSuccessfullMailOperationDateUtc { get; set; }

        /// <summary>
        /// UTC time of the last calendar operation that succeeded.
        /// </summary>
        DateTime LastSuccessfullCalendarOperationDateUtc { get; set; }

        /// <summary>
        /// Gets or sets a value whether not to ask the user if Organizer should be
        /// set as the default app for all associated extensions
        /// </summary>
        bool DoNotAskSetDefaultFileAssociations { get; set; }

        /// <summary>
        /// Gets or sets a value whether not to ask the user if recipients should be
        /// expanded on mail sending.
        /// </summary>
        bool DoNotAskExpandGroupRecipients { get; set; }

        /// <summary>
        /// Gets or sets a value whether a command confirmation should be shown
        /// when deleting, moving, or sending a group email or calendar mail
        /// </summary>
        bool DisableConfirmationForCommandExecutionOnGroupItems { get; set; }

        /// <summary>
        /// Gets or sets whether the organizer is in offline mode 
        /// </summary>
        bool OfflineMode { get; set; }
    }
}
