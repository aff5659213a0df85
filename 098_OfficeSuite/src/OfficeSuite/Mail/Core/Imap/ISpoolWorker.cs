/*
 * Defines the IMAP command categories used in command-type sets and the reasons a worker can give
 * for stopping. Main and NotSpecified are the zero defaults.
 */
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Media;
using OfficeSuite.Organizer.Storage.Data;

namespace OfficeSuite.Mail.Core.Imap;

public enum ImapCommandTypes
{
    Main,
    Upload,
    Download,
    ModifyIndex,
    Exclusive
}

/// <summary>
/// This enum has no access modifier, so it is internal to its assembly.
/// </summary>
enum WorkerStopReason
{
    NotSpecified,
    CommandQueueRequiresWorker,
    SelectedFolderRequiresWorker
}
