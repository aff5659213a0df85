/*
 * Folder event that adds an optional set of names of the properties that changed.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Messages;

public class FolderUpdated<TFolder> : FolderAction<TFolder> where TFolder : IFolder
{
    public HashSet<string>? UpdatedProperties { get; set; }
}
