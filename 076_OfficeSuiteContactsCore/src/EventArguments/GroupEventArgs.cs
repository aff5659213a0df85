/*
 * Describes a group dataset change by type, with the current group and, where supplied, its
 * earlier state.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class GroupEventArgs : EventArgs
{
    public DatasetArgsType Type { get; set; }

    public GroupMinData Group { get; set; }

    public GroupMinData OriginalGroup { get; set; }
}
