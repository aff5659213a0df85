/*
 * Builds the XML body of a calendar-creation request. The names in Properties set which property
 * elements the body holds, and ConfigureRootElement then fills them: the display name, an optional
 * color, and a component set that allows only events. Finally the prop element is wrapped in a set
 * element, giving the layout root > set > prop.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;

using System.Net.Http;
using System.Xml.Linq;
using static Domain.Protocol;

public class CreateCalendarRequest : CalDavRequest<CreateCalendarResult>
{
    private readonly string displayName;
    private readonly string color;

    public CreateCalendarRequest(Uri uri, string displayName, string color) : base(uri)
    {
        this.displayName = displayName;
        this.color = color;
    }

    protected override IEnumerable<XName> Properties => new List<XName>
    {
        Dav.DisplayName, iCal.CalendarColor, CalDav.SupportedCalendarComponentSet
    };

    public override HttpMethod HttpMethod => CalDav.Methods.MakeCalendar;

    protected override XElement GetRequest() => new(CalDav.MakeCalendar);

    /// <summary>
    /// Expects the root to already hold a prop element with one empty child for each name in
    /// Properties; a missing child would throw here.
    /// </summary>
    protected override void ConfigureRootElement(XElement root)
    {
        var properties = root.Element(Dav.Prop);

        properties.Element(Dav.DisplayName).Value = this.displayName;


        // A null color leaves the color element present but empty.
        if (this.color != null)
        {
            properties.Element(iCal.CalendarColor).Value = this.color;
        }
        var componentSet = properties.Element(CalDav.SupportedCalendarComponentSet);
        var componentType = new XElement(CalDav.CalendarComponentType);
        componentType.Add(CalDav.EventComponentTypeAttribute);
        componentSet.Add(componentType);

        // The element is detached first because LINQ to XML copies an element that already has a
        // parent when it is added elsewhere; without this step the prop would sit both under root
        // and inside set.
        properties.Remove();

        var set = new XElement(Dav.Set);
        set.Add(properties);

        root.Add(set);
    }
}
