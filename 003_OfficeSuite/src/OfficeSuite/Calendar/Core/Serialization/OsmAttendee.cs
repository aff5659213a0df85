/*
 * Adapts Ical.Net attendees to the app's IAttendee interface. The copy constructor lifts a parsed
 * Attendee into an OsmAttendee field by field, and the hidden Role and ParticipationStatus
 * properties turn the stored iCalendar strings into enums. OsmAttendeeSerializer is the serializer
 * OsmDataTypeSerializerFactory returns for attendee values.
 */
using System;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using Ical.Net.Serialization.DataTypes;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Serialization;

public class OsmAttendee : Attendee, IAttendee
{
    public OsmAttendee()
    {
    }

    public OsmAttendee(Attendee attendee)
    {
        AssociatedObject = attendee.AssociatedObject;
        CommonName = attendee.CommonName;
        DelegatedFrom = attendee.DelegatedFrom;
        DelegatedTo = attendee.DelegatedTo;
        DirectoryEntry = attendee.DirectoryEntry;
        Encoding = attendee.Encoding;
        Language = attendee.Language;
        Members = attendee.Members;
        // Role and status are written through base because the same-named properties here are
        // read-only enums; this keeps the raw strings.
        base.ParticipationStatus = attendee.ParticipationStatus;
        base.Role = attendee.Role;
        Rsvp = attendee.Rsvp;
        SentBy = attendee.SentBy;
        Type = attendee.Type;
        Value = attendee.Value;
    }

    public bool RespondByEmail =>
        Value.Scheme == Uri.UriSchemeMailto;

    public string Email => this.GetEmailAddress();

    public new ParticipationRole Role
    {
        get
        {
            var role = default(ParticipationRole);

            if (base.Role != null)
            {
                // Underscores become hyphens before the description lookup, so REQ_PARTICIPANT is
                // matched as REQ-PARTICIPANT. A missing role gives the enum's default value.
                role = EnumHelper.FromDescription<ParticipationRole>(base.Role.Replace("_", "-"));
            }

            return role;
        }
    }

    public new ParticipationStatus ParticipationStatus
    {
        get
        {
            var status = default(ParticipationStatus);

            if (base.ParticipationStatus != null)
            {
                // This uses the same conversion as Role, so NEEDS_ACTION is looked up as
                // NEEDS-ACTION and a null status gives the default value.
                status = EnumHelper.FromDescription<ParticipationStatus>(base.ParticipationStatus.Replace("_", "-"));
            }

            return status;
        }
    }

    /// <summary>
    /// Shows only the address when there is no name or the name equals the address ignoring case,
    /// and otherwise shows "Name &lt;address&gt;".
    /// </summary>
    public override string ToString()
    {
        if (!string.IsNullOrEmpty(CommonName))
        {
            return string.Equals(CommonName, Email, StringComparison.InvariantCultureIgnoreCase)
                ? Email
                : $"{CommonName} <{Email}>";
        }
        return Email;
    }
}

public class OsmAttendeeSerializer : AttendeeSerializer
{
    public OsmAttendeeSerializer()
    {
    }

    public OsmAttendeeSerializer(SerializationContext ctx)
        : base(ctx)
    {
    }

    public override Type TargetType => typeof(OsmAttendee);
}
