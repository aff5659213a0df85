using System;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Entities;

/// <summary>
/// Possible names of columns defined in <see cref="ICalendarAttendeeData"/> entity.
/// </summary>
public enum CalendarAttendeeColumn : ulong
{
    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.Id"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false)]
    Id = 0x0000001,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.EventId"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false, Documentation = "Identifier of the parent event for the attendee.")]
    EventId = 0x0000002,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.SyncFlag"/> property.
    /// </summary>
    [ColumnType(typeof(SyncFlag), false)]
    SyncFlag = 0x0000004,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.LocalVersion"/> property.
    /// </summary>
    [ColumnType(typeof(ulong), false, Documentation = "Local version of the changes that happened to the event. Used in the synchronization in cases when the local version has changed inbetween synchronization in which case the changes are cancelled.")]
    LocalVersion = 8,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.DisplayName"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Display name for the attendee.")]
    DisplayName = 0x00000010,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.Address"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Email address of the attendee.")]
    Address = 0x00000020,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.Type"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Describes the type of the attendee in question - individual, resource, room, etc.")]
    Type = 0x00000040,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.Role"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Attendee role for the specified event.")]
    Role = 0x00000080,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.ParticipationStatus"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Describes how the attendee will participate in the event.")]
    ParticipationStatus = 0x00000100,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.DelegatedTo"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Indicates the calendar users that the original request was delegated.")]
    DelegatedTo = 0x00000200,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.DelegatedFrom"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Indicates whom the request was delegated from.")]
    DelegatedFrom = 0x00000400,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.Rsvp"/> property.
    /// </summary>
    [ColumnType(typeof(bool), false, Documentation = "Specifies if the attendee needs to respond to the event.")]
    Rsvp = 0x00000800,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.SentBy"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Address of user who answered on behalf of the required user.")]
    SentBy = 0x00001000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.SchedulingStatus"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation =
        "Scheduling status based on CalDAV specification:\r\n\r\n" +
        "+----------+--------------------------------------------------------+\r\n" +
        "| Delivery | Description                                            |\r\n" +
        "| Status   |                                                        |\r\n" +
        "| Code     |                                                        |\r\n" +
        "+----------+--------------------------------------------------------+\r\n" +
        "| 1.0      | The scheduling message is pending.That is, the         |\r\n" +
        "|          | server is still in the process of sending the message. |\r\n" +
        "|          | The status code value can be expected to change once   |\r\n" +
        "|          | the server has completed its sending and delivery      |\r\n" +
        "|          | attempts.                                              |\r\n" +
        "|          |                                                        |\r\n" +
        "| 1.1      | The scheduling message has been successfully sent.     |\r\n" +
        "|          | However, the server does not have explicit information |\r\n" +
        "|          | about whether the scheduling message was successfully  |\r\n" +
        "|          | delivered to the recipient.  This state can occur with |\r\n" +
        "|          | \"store and forward\" style scheduling protocols such as |\r\n" +
        "|          | iMIP[RFC6047] (iTIP using email).                      |\r\n" +
        "|          |                                                        |\r\n" +
        "| 1.2      | The scheduling message has been successfully           |\r\n" +
        "|          | delivered.                                             |\r\n" +
        "|          |                                                        |\r\n" +
        "| 3.7      | The scheduling message was not delivered because the   |\r\n" +
        "|          | server did not recognize the calendar user address as  |\r\n" +
        "|          | a valid calendar user.Note that this code applies to   |\r\n" +
        "|          | both \"Organizer\" and \"Attendee\" calendar user          |\r\n" +
        "|          | addresses.                                             |\r\n" +
        "|          |                                                        |\r\n" +
        "| 3.8      | The scheduling message was not delivered due to        |\r\n" +
        "|          | insufficient privileges.  Note that this code applies  |\r\n" +
        "|          | to privileges granted by both the \"Organizer\" and      |\r\n" +
        "|          | \"Attendee\" calendar users.                             |\r\n" +
        "|          |                                                        |\r\n" +
        "| 5.1      | The scheduling message was not delivered because the   |\r\n" +
        "|          | server could not complete delivery of the message.     |\r\n" +
        "|          | This is likely due to a temporary failure, and the     |\r\n" +
        "|          | originator can try to send the message again at a      |\r\n" +
        "|          | later time.                                            |\r\n" +
        "|          |                                                        |\r\n" +
        "| 5.2      | The scheduling message was not delivered because the   |\r\n" +
        "|          | server was not able to find a way to deliver the       |\r\n" +
        "|          | message.This is likely a permanent failure, and the    |\r\n" +
        "|          | originator ought not try to send the message again, at |\r\n" +
        "|          | least without verifying/correcting the calendar user   |\r\n" +
        "|          | address of the recipient.                              |\r\n" +
        "|          |                                                        |\r\n" +
        "| 5.3      | The scheduling message was not delivered and was       |\r\n" +
        "|          | rejected because scheduling with that recipient is not |\r\n" +
        "|          | allowed.This is likely a permanent failure, and the    |\r\n" +
        "|          | originator ought not try to send the message again.    |\r\n" +
        "+----------+--------------------------------------------------------+"
    )]
    SchedulingStatus = 0x00002000,

    /// <summary>
    /// Column holding the value of <see cref="ICalendarAttendeeData.SchedulerType"/> property.
    /// </summary>
    [ColumnType(typeof(string), false, Documentation = "Specify the agent expected to deliver scheduling messages to the corresponding \"Organizer\" or \"Attendee\" (default is 'SERVER').")]
    SchedulerType = 0x00004000,
    
    /// <summary>
    /// Column holding the attendee order as an int. Every member of this enum is a distinct single
    /// bit of the ulong: Id is 0x1 and this one is 0x8000 (bit 15). That keeps any combination of
    /// columns distinguishable. A new column needs the next free bit, 0x10000. LocalVersion's
    /// decimal 8 is the same bit as 0x8.
    /// </summary>
    [ColumnType(typeof(int), false)]
    AttendeeOrder = 0x00008000,
}
