/*
 * Event data carrying an optional sequence of deleted folders.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Messages;

public class FoldersDeleted<TFolder> : EventArgs where TFolder : IFolder
{
    public IEnumerable<TFolder>? Folders { get; set; }
}
