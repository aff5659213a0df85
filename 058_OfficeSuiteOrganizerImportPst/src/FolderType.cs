/*
 * Folder content kinds as bit flags, so one value can combine several kinds; zero means none
 * known.
 */
using System;

namespace OfficeSuite.Organizer.Import.Pst
{
    [Flags]
    public enum FolderType
    {
        Unknown = 0,
        Root = 1,
        Mail = 2,
        Contact = 4,
        Event = 8,
        Task = 16,
        Note = 32,
        IndexedAttachment = 64,
    }
}
