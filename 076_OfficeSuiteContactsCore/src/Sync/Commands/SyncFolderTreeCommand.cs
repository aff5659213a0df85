/*
 * Data-free command whose type alone requests a folder tree sync.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Contacts.Core.Sync.Commands;

public class SyncFolderTreeCommand : ICommand { }
