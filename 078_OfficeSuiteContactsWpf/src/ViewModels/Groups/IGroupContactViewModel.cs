using System;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Groups;

/// <summary>
/// One member of a group as the group's screens list it, in name order.
/// </summary>
public interface IGroupContactViewModel : IComparable<IGroupContactViewModel>
{
    ulong Id { get; set; }

    ulong? ContactId { get; set; }

    int? ContactAccountId { get; set; }

    string Email { get; set; }

    string Name { get; set; }

    string Organization { get; set; }

    string JobTitle { get; set; }

    ulong FolderId { get; set; }

    GroupContact GetGroupContact();
}
