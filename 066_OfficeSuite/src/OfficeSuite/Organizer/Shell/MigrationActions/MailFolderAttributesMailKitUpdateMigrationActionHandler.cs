/*
 * After a mail-account main-schema migration crosses version 12, rewrites each folder's attribute
 * bits: the low 12 bits stay in place, every bit from 12 upward moves up one position, and the
 * folder is then saved.
 */
using System;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Shell.MigrationActions;

internal class MailFolderAttributesMailKitUpdateMigrationActionHandler : IAccountStoreMigrationActionHandler
{
    private readonly OfficeSuite.Framework.ILogger logger;
    private readonly IMailAccountDbContext mailAccountDbContext;

    public MailFolderAttributesMailKitUpdateMigrationActionHandler(OfficeSuite.Framework.ILogger logger, IMailAccountDbContext mailAccountDbContext)
    {
        this.logger = logger;
        this.mailAccountDbContext = mailAccountDbContext;
    }

    public bool CanExecute(MigrationResult migrationResult)
    {
        var canExecute = false;

        if (migrationResult.IsSuccessful &&
            migrationResult.DatabaseType == DbContextType.MailAccountDbContext &&
            migrationResult.Schema == "main" &&
            migrationResult.OldVersion > 0 &&
            migrationResult.OldVersion < 12 &&
            migrationResult.NewVersion >= 12)
        {
            canExecute = true;
        }

        return canExecute;
    }

    public void Execute(MigrationResult migrationResult)
    {
        // ToArray loads all folders before any update; a failure on one folder is logged and the
        // loop goes on with the rest.
        foreach (var mailFolder in mailAccountDbContext.Folders.AsEnumerable().ToArray())
            try
            {
                // Mask 0xFFFFF000 selects bits 12 to 31, and the shift drops bit 31. Example:
                // 0x1005 gives flags 0x2000 and low bits 0x005, for a result of 0x2005.
                var flags = ((uint)mailFolder.FolderAttributes & 4294963200u) << 1;

                mailFolder.FolderAttributes &= (MailFolderAttributes)4095;
                mailFolder.FolderAttributes |= (MailFolderAttributes)flags;

                mailAccountDbContext.Folders.Update(mailFolder);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
    }
}
