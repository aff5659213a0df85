/*
 * Folder event for creation; adds nothing to the base folder.
 */
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Messages;

public class FolderCreated<TFolder> : FolderAction<TFolder> where TFolder : IFolder
{
}
