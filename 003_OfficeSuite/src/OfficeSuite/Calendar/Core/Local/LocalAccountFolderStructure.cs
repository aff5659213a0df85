/*
 * Makes sure a calendar account's database holds its folder tree. The base class creates a root
 * folder when none exists, naming it from the account's display-name setting. It then deletes any
 * legacy Inbox and Outbox folders, committing everything in one transaction. The local-account
 * subclass first seeds account settings when the display name is empty. It then ensures the root
 * and a local "Calendar" child folder that holds events, without running the legacy clean-up.
 */
using System.Linq;
using QuareFen.Telemetry;
using NodaTime;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Calendar.Core.Local;

public class CalendarBaseFolderStructure : Interfaces.ICalendarFolderStructure
{
    protected readonly IAccountSettingsService accountSettingsService;
    protected readonly ICalendarAccountDbContext dbContext;
    private readonly ILogger logger;

    public CalendarBaseFolderStructure(IAccountSettingsService accountSettingsService,
        ICalendarAccountDbContext dbContext, ILogger logger)
    {
        this.accountSettingsService = accountSettingsService;
        this.dbContext = dbContext;
        this.logger = logger;
    }

    /// <summary>
    /// Returns true only when FindLegacyInbox found a folder and it was deleted; the delete runs
    /// inside the caller's open transaction, so it is committed with the rest of the folder
    /// changes.
    /// </summary>
    private bool TryRemoveLegacyInbox()
    {
        var isRemoved = false;

        var inboxFolder = dbContext.Folders.FindLegacyInbox();

        if (inboxFolder != null)
        {
            logger.LogInfo("Removing legacy Inbox folder");
            dbContext.Folders.Delete(inboxFolder);
            isRemoved = true;
        }

        return isRemoved;
    }

    /// <summary>
    /// Same pattern as the Inbox removal: true only when a legacy Outbox folder was found and
    /// deleted within the caller's transaction.
    /// </summary>
    private bool TryRemoveLegacyOutbox()
    {
        var isRemoved = false;

        var outboxFolder = dbContext.Folders.FindLegacyOutbox();

        if (outboxFolder != null)
        {
            logger.LogInfo("Removing legacy Outbox folder");
            dbContext.Folders.Delete(outboxFolder);
            isRemoved = true;
        }

        return isRemoved;
    }

    /// <summary>
    /// Repeated calls are harmless: an existing root is left untouched, and the legacy removals do
    /// nothing once those folders are gone.
    /// </summary>
    public virtual void EnsureLocalFolders()
    {
        using (var transaction = dbContext.BeginTransaction())
        {
            var root = dbContext.Folders.FindRoot();
            if (root == null)
            {
                root = new Folder
                {
                    Name = accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions
                        .CalendarDisplayName),
                    IsExpanded = true,
                    IsChecked = true,
                    Local = true
                };
                dbContext.Folders.Insert(root);
            }

            // Runs after the root is ensured and before Commit, so the root insert and both
            // deletions are committed together; their return values are not used here.
            TryRemoveLegacyInbox();
            TryRemoveLegacyOutbox();

            transaction.Commit();
        }
    }

    public void EnsureSpecialFolders()
    {
    }
}

public class LocalAccountFolderStructure : CalendarBaseFolderStructure, Interfaces.ICalendarFolderStructure
{
    public LocalAccountFolderStructure(IAccountSettingsService accountSettingsService,
        ICalendarAccountDbContext dbContext, ILogger logger) : base(accountSettingsService, dbContext, logger)
    {
    }

    /// <summary>
    /// Runs only on first setup, detected by an empty or null display name; an account that already
    /// has a display name keeps all its settings unchanged.
    /// </summary>
    private void EnsureSeedData()
    {
        var currentDisplayName =
            accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarDisplayName);
        if (string.IsNullOrEmpty(currentDisplayName))
        {
            accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarName, "Local Calendars");
            accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarDisplayName, "Local Calendars");

            var accountType = accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);
            // Bitwise OR adds the IsLocal flag while keeping any flags the account type already
            // had.
            accountType |= AccountType.IsLocal;
            accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, accountType);
        }
    }

    /// <summary>
    /// Replaces the base flow rather than extending it, so this path never removes legacy Inbox or
    /// Outbox folders.
    /// </summary>
    public override void EnsureLocalFolders()
    {
        // Must run before the root is created, because the new root's Name is read from the
        // display-name setting that this call may have just filled in.
        EnsureSeedData();

        using (var transaction = dbContext.BeginTransaction())
        {
            var root = dbContext.Folders.FindRoot();
            if (root == null)
            {
                root = new Folder
                {
                    Name = accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions
                        .CalendarDisplayName),
                    IsExpanded = true,
                    IsChecked = true,
                    Local = true
                };
                dbContext.Folders.Insert(root);
            }

            // SingleOrDefault yields null when the root has no local child and throws when it has
            // two or more, so the tree is expected to keep at most one local subfolder.
            var calendarFolder = dbContext.Folders
                .FindSubfolders(root.Id)
                .Where(x => x.Local)
                .SingleOrDefault();

            if (calendarFolder == null)
            {
                calendarFolder = new Folder
                {
                    Name = "Calendar",
                    Local = true,
                    ParentFolderId = root.Id,
                    Color = "#ffff7537",
                    DefaultCalendar = true,
                    UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges.All,
                    ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes.Collection | GalreRex.Dav.Domain.Enums.ResourceTypes.Calendar,
                    Components = CalendarComponents.VEvent,
                    IsCurrentPrincipal = true
                };

                // When no local child exists, the root's other subfolders are deleted first,
                // leaving the new Calendar folder as the only child under the root.
                dbContext.Folders.DeleteSubfolders(root.Id);
                dbContext.Folders.Insert(calendarFolder);
            }
            else
            {
                // If the existing folder lacks the VEvent flag, Components is set to exactly
                // VEvent, so any other flags it held are dropped.
                if (!calendarFolder.Components.HasFlag(CalendarComponents.VEvent))
                {
                    calendarFolder.Components = CalendarComponents.VEvent;
                    dbContext.Folders.Update(calendarFolder);
                }
            }
            
            transaction.Commit();
        }
    }
}
