/*
 * Base arguments for group events. GroupId and FolderId read through Group, so Group must be set
 * first.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class GroupEventArgsBase : EventArgs
{
    public Account Account { get; set; }

    public GroupMinData Group { get; set; }

    public ulong GroupId =>
        Group.Id;

    public ulong FolderId =>
        Group.FolderId;
}
