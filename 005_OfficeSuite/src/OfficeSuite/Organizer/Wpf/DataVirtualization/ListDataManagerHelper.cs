/*
 * Builds the array of sort keys for one list item by reading, for each requested SortProperty, the
 * matching value from a mail message, an appointment, or a contact or group. Slot i of the result
 * always holds the key for sortProperties[i], so comparing two items' arrays slot by slot follows
 * the sort order. Mail messages go through the generic overloads, and the second of these fills an
 * array the caller supplies so that it can be reused. Contacts and groups first get a ListItemId
 * and then share one private switch. Each overload throws NotImplementedException for a property
 * type it does not handle, so a sort list must only hold types that fit the item kind.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization;

using System;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;

internal static class ListDataManagerHelper
{
    public static IComparable[] GetComparables<T>( SortProperty[] sortProperties, T message )
        where T : IHasUtcDeliveryDate,
        IHasAccount,
        IHasUid,
        IHasSize,
        IHasSubject,
        IHasSenderCache,
        IHasToCache,
        IHasCombinedFlags,
        IHasImportance,
        ISupportAttachments
    {
        // One slot per sort property; an empty sortProperties gives an empty array and the loop
        // below does nothing.
        IComparable[] result = new IComparable[ sortProperties.Length ];
        GetComparables( sortProperties, result, message );
        return result;
    }

    /// <summary>
    /// Writes into comparables in place, so it must be at least as long as sortProperties or
    /// indexing throws; slots past sortProperties.Length are left as they were.
    /// </summary>
    public static void GetComparables<T>( SortProperty[] sortProperties, IComparable[] comparables, T message )
        where T : IHasUtcDeliveryDate,
        IHasAccount,
        IHasUid,
        IHasSize,
        IHasSubject,
        IHasSenderCache,
        IHasToCache,
        IHasCombinedFlags,
        IHasImportance,
        ISupportAttachments
    {
        for( int propertyIndex = 0; propertyIndex < sortProperties.Length; propertyIndex++ )
        {
            switch( sortProperties[ propertyIndex ].Type )
            {
                case SortPropertyType.ReceivedDate:
                    comparables[ propertyIndex ] = message.UtcDeliveryDate;
                    break;
                case SortPropertyType.Id:
                    // The key is account plus id narrowed to int, the same pairing the list item
                    // view models use.
                    comparables[ propertyIndex ] = new ListItemId( message.Account, (int)message.Id );
                    break;
                case SortPropertyType.Size:
                    comparables[ propertyIndex ] = message.Size;
                    break;
                case SortPropertyType.Subject:
                    comparables[ propertyIndex ] = message.Subject;
                    break;
                case SortPropertyType.From:
                    comparables[ propertyIndex ] = message.SenderCache;
                    break;
                case SortPropertyType.To:
                    comparables[ propertyIndex ] = message.ToCache;
                    break;
                case SortPropertyType.Unread:
                    // Negates Seen, so a message without Seen yields true; since false sorts
                    // before true, an ascending sort lists read messages first.
                    comparables[ propertyIndex ] = !message.CombinedFlags.HasFlag( MailMessageFlags.Seen );
                    break;
                case SortPropertyType.Flagged:
                    comparables[ propertyIndex ] = message.CombinedFlags.HasFlag( MailMessageFlags.Flagged );
                    break;
                case SortPropertyType.Importance:
                    // Cast to int so that importance levels compare numerically.
                    comparables[ propertyIndex ] = (int)message.Importance;
                    break;
                case SortPropertyType.HasAttachments:
                    comparables[ propertyIndex ] = message.HasAttachments;
                    break;
                case SortPropertyType.IsDraft:
                    comparables[ propertyIndex ] = message.CombinedFlags.HasFlag( MailMessageFlags.Draft );
                    break;
                // Appointment or contact property types reach here for mail and throw.
                default: throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// The appointment's keys, the same values that the appointment store's sorted query reads for
    /// each SortProperty (EventSummary is the item's id there, Subject its summary).
    /// </summary>
    public static IComparable[] GetComparables( SortProperty[] sortProperties, AppointmentLight appointment )
    {
        IComparable[] comparables = new IComparable[ sortProperties.Length ];
        for( int propertyIndex = 0; propertyIndex < sortProperties.Length; propertyIndex++ )
        {
            // Summary and Location are turned from null into empty strings, so those keys are
            // never null.
            comparables[ propertyIndex ] = sortProperties[ propertyIndex ].Type switch
            {
                SortPropertyType.EventSummary => new ListItemId( appointment.Account, (int)appointment.Id ),
                SortPropertyType.Subject => appointment.Summary ?? string.Empty,
                SortPropertyType.EventLocation => appointment.Location ?? string.Empty,
                SortPropertyType.AppointmentType => (int)appointment.AppointmentType,
                SortPropertyType.EventStartDate => appointment.StartDateTime,
                SortPropertyType.EventEndDate => appointment.EndDateTime,
                SortPropertyType.EventDuration => appointment.EndDateTime - appointment.StartDateTime,
                SortPropertyType.AttendeeStatus => (int)appointment.AttendeeStatus.GetValueOrDefault(),
                SortPropertyType.CalendarFolder => (int)appointment.FolderId,
                _ => throw new NotImplementedException(),
            };
        }
        return comparables;
    }

    /// <summary>
    /// A contact's or group's keys, the values that the contacts and groups stores' sorted queries
    /// read (a group's id has type 1).
    /// </summary>
    public static IComparable[] GetComparables( SortProperty[] sortProperties, ContactAccountItem item )
    {
        // GroupMinData items pass the extra argument 1, and every other item uses the two-argument
        // id.
        ListItemId id = item is GroupMinData
            ? new ListItemId( item.Account, (int)item.Id, 1 )
            : new ListItemId( item.Account, (int)item.Id );
        // Only ContactMinData supplies an email; for groups the null becomes an empty string in
        // the shared switch.
        return GetComparables( sortProperties, item, id, ( item as ContactMinData )?.Email );
    }

    private static IComparable[] GetComparables( SortProperty[] sortProperties, ContactAccountItem item, ListItemId id, string email )
    {
        IComparable[] comparables = new IComparable[ sortProperties.Length ];
        for( int propertyIndex = 0; propertyIndex < sortProperties.Length; propertyIndex++ )
        {
            comparables[ propertyIndex ] = sortProperties[ propertyIndex ].Type switch
            {
                SortPropertyType.Id or SortPropertyType.Account_ListItemId or SortPropertyType.Date => id,
                SortPropertyType.ContactName or SortPropertyType.ContactGroupName or SortPropertyType.DisplayName or SortPropertyType.Contacts_ContactMin_DisplayName => item.DisplayName ?? string.Empty,
                SortPropertyType.Contacts_ContactMin_DisplayNameEmail => email ?? string.Empty,
                _ => throw new NotImplementedException(),
            };
        }
        return comparables;
    }
}
