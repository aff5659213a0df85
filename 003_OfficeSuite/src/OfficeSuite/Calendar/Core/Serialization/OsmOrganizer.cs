using System;
using Ical.Net.Serialization;
using Ical.Net.Serialization.DataTypes;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Serialization;

/// <summary>
/// Organizer that also exposes the organizer-facing IOrganizer view: its plain address without the mailto: scheme.
/// </summary>
public class OsmOrganizer : Ical.Net.DataTypes.Organizer, IOrganizer
{
    public string Email => Value?.OriginalString?.ToLowerInvariant().Replace("mailto:", string.Empty);
}

/// <summary>
/// Reports OsmOrganizer as its target type, so deserialized organizers come back as OsmOrganizer.
/// </summary>
public class OsmOrganizerSerializer : OrganizerSerializer
{
    public OsmOrganizerSerializer(SerializationContext ctx)
        : base(ctx)
    {
    }

    public override Type TargetType => typeof(OsmOrganizer);
}
