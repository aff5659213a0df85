/*
 * Base event data carrying one optional folder of the given folder type.
 */
using System;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.Messages;

public class FolderAction<TFolder> : EventArgs where TFolder : IFolder
{
    public TFolder? Folder { get; set; }
}
