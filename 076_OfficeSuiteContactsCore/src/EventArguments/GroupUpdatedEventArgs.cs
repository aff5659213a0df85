/*
 * Update event that also carries the group as it was before the change.
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class GroupUpdatedEventArgs : GroupEventArgsBase
{
    public GroupMinData OriginalGroup { get; set; }
}
