/*
 * Extends the generic folder repository with accessors for fixed folders such as root, inbox,
 * drafts, sent, junk, trash, archive, outbox, temp, composition and new-message staging. It also
 * adds a call that makes sure the local folders exist.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

public interface IFolderRepository : IFolderRepository<Folder, FolderColumn>
{
   Folder NewMessagesStagingFolder { get; }

   Folder RootFolder { get; }

   Folder CompositionFolder { get; }

   Folder TempFolder { get; }

   Folder OutboxFolder { get; }

   Folder InboxFolder { get; }

   Folder ArchiveFolder { get; }

   Folder DraftsFolder { get; }

   Folder JunkFolder { get; }

   Folder SentFolder { get; }

   Folder TrashFolder { get; }

   void EnsureLocalFolders();
}
