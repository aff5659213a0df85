/*
 * Central table of XML names, attributes and HTTP verbs for building and reading DAV request and
 * response bodies. Each nested class holds one private XML namespace and derives its public XName
 * fields from it with the XNamespace + string operator, so callers never type namespace URIs.
 * CalDav also keeps component-name constants, ready-made name attributes for component and filter
 * elements, and extension verbs that HttpMethod lacks. All members are static and set up on first
 * use of their class.
 */
using System;
using System.Net.Http;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Domain;

public static class Protocol
{
    /// <summary>
    /// Names in the CalDAV namespace plus the iCalendar component names VEVENT, VCALENDAR and
    /// VTODO.
    /// </summary>
    public static class CalDav
    {
        /// <summary>
        /// Constants rather than static fields, so their values are fixed at compile time and the
        /// attribute initializers below may read them regardless of position.
        /// </summary>
        public const string EVENT_IDENTIFIER = "VEVENT";
        public const string CALENDAR_IDENTIFIER = "VCALENDAR";
        public const string TODO_IDENTIFIER = "VTODO";
        /// <summary>
        /// Has to stay above every XName built from it: static field initializers run in textual
        /// order, so a name combined earlier would meet a null namespace and fail.
        /// </summary>
        static readonly XNamespace Namespace = (XNamespace)"urn:ietf:params:xml:ns:caldav";

        /// <summary>
        /// Combines to {urn:ietf:params:xml:ns:caldav}calendar-data; XName equality compares only
        /// namespace URI and local name, so any prefix the server picks still matches.
        /// </summary>
        public static readonly XName CalendarData = Namespace + "calendar-data";
        public static readonly XName CalendarDescription = Namespace + "calendar-description";
        public static readonly XName CalendarFreeBusySet = Namespace + "calendar-free-busy-set";
        public static readonly XName CalendarHomeSet = Namespace + "calendar-home-set";
        public static readonly XName CalendarQuery = Namespace + "calendar-query";
        public static readonly XName CalendarTimeZone = Namespace + "calendar-timezone";
        public static readonly XName CalendarUserAddressSet = Namespace + "calendar-user-address-set";
        public static readonly XName ScheduleCalendarTransparency = Namespace + "schedule-calendar-transp";
        /// <summary>
        /// These local names end in upper-case URL, and XName comparison is case-sensitive, so
        /// schedule-default-calendar-url would not match.
        /// </summary>
        public static readonly XName ScheduleDefaultCalendarUrl = Namespace + "schedule-default-calendar-URL";
        public static readonly XName ScheduleInboxUrl = Namespace + "schedule-inbox-URL";
        public static readonly XName ScheduleOutboxUrl = Namespace + "schedule-outbox-URL";
        public static readonly XName SupportedCalendarComponentSet = Namespace + "supported-calendar-component-set";
        public static readonly XName CalendarMultiget = Namespace + "calendar-multiget";
        public static readonly XName MakeCalendar = Namespace + "mkcalendar";
        /// <summary>
        /// Local name comp; pairing it with one of the name attributes below selects a component
        /// type.
        /// </summary>
        public static readonly XName CalendarComponentType = Namespace + "comp";
        public static readonly XName RequestStatus = Namespace + "request-status";
        public static readonly XName Recipient = Namespace + "recipient";

        /// <summary>
        /// Unqualified name, so the attribute has no namespace although comp sits in the CalDAV
        /// namespace. It must precede the three attributes below: a field declared after them would
        /// still be null when they are built, and XAttribute throws on a null name.
        /// </summary>
        static XName NAME_ATTRIBUTE = (XName)"name";

        /// <summary>
        /// Renders as name="VEVENT"; the three attributes differ only in their value.
        /// </summary>
        public static readonly XAttribute EventComponentTypeAttribute = new XAttribute(NAME_ATTRIBUTE, EVENT_IDENTIFIER);
        public static readonly XAttribute TodoComponentTypeAttribute = new XAttribute(NAME_ATTRIBUTE, TODO_IDENTIFIER);
        public static readonly XAttribute CalendarComponentTypeAttribute = new XAttribute(NAME_ATTRIBUTE, CALENDAR_IDENTIFIER);

        /// <summary>
        /// Namespace here resolves to the enclosing CalDav field, since nested classes see the
        /// outer class's private statics.
        /// </summary>
        public static class Filters
        {
            public static readonly XName Filter = Namespace + "filter";

            public static readonly XName ComponentFilter = Namespace + "comp-filter";

            /// <summary>
            /// Same unqualified name as NAME_ATTRIBUTE, held separately and bound by the same rule
            /// of preceding the attributes that use it.
            /// </summary>
            static readonly XName FilterttributeName = (XName)"name";

            /// <summary>
            /// Same name and values as the component type attributes, but separate instances.
            /// </summary>
            public static readonly XAttribute EventFilterAttribute = new XAttribute(FilterttributeName, EVENT_IDENTIFIER);
            public static readonly XAttribute ToDoFilterAttribute = new XAttribute(FilterttributeName, TODO_IDENTIFIER);
            public static readonly XAttribute CalendarFilterAttribute = new XAttribute(FilterttributeName, CALENDAR_IDENTIFIER);
        }

        /// <summary>
        /// Verbs with no predefined HttpMethod member, built once from their method strings.
        /// </summary>
        public static class Methods
        {
            public static readonly HttpMethod MakeCalendar = new HttpMethod("MKCALENDAR");
            /// <summary>
            /// Sends MKCOL, the same verb as Dav.Methods.Mkcol.
            /// </summary>
            public static readonly HttpMethod MakeCollection = new HttpMethod("MKCOL");

            public static readonly HttpMethod AccessControlList = new HttpMethod("ACL");
            public static readonly HttpMethod Report = new HttpMethod("REPORT");
            public static readonly HttpMethod Search = new HttpMethod("SEARCH");
        }
    }

    /// <summary>
    /// Address book names in the CardDAV namespace, built the same way as CalDav.
    /// </summary>
    public static class CardDav
    {
        static readonly XNamespace Namespace = (XNamespace)"urn:ietf:params:xml:ns:carddav";

        public static readonly XName AddressbookHomeSet = Namespace + "addressbook-home-set";
        public static readonly XName SupportedAddressData = Namespace + "supported-address-data";
        public static readonly XName AddressData = Namespace + "address-data";
        public static readonly XName AddressbookQuery = Namespace + "addressbook-query";
        public static readonly XName AddressbookMultiget = Namespace + "addressbook-multiget";
        public static readonly XName AddressbookDescription = Namespace + "addressbook-description";
        public static readonly XName MaxResourceSize = Namespace + "max-resource-size";
        public static readonly XName Addressbook = Namespace + "addressbook";
    }

    /// <summary>
    /// Extension names outside the standard namespaces, such as getctag and the XMPP settings.
    /// </summary>
    public static class CalendarServer
    {
        static readonly XNamespace Namespace = (XNamespace)"http://calendarserver.org/ns/";

        public static readonly XName DropboxHomeUrl = Namespace + "dropbox-home-URL";
        public static readonly XName GetCTag = Namespace + "getctag";
        public static readonly XName NotifcationUrl = Namespace + "notification-URL";
        public static readonly XName XmppServer = Namespace + "xmpp-server";
        public static readonly XName XmppUri = Namespace + "xmpp-uri";
    }

    /// <summary>
    /// The colon belongs to the namespace URI, so Href expands to {DAV:}href.
    /// </summary>
    public static class Dav
    {
        static readonly XNamespace Namespace = (XNamespace)"DAV:";

        public static readonly XName AllProp = Namespace + "allprop";
        public static readonly XName CreationDate = Namespace + "creationdate";
        public static readonly XName CurrentUserPrincipal = Namespace + "current-user-principal";
        public static readonly XName CurrentUserPrivilegeSet = Namespace + "current-user-privilege-set";
        public static readonly XName DisplayName = Namespace + "displayname";
        public static readonly XName Email = Namespace + "email";
        public static readonly XName GetContentType = Namespace + "getcontenttype";
        public static readonly XName GetETag = Namespace + "getetag";
        public static readonly XName GetLastModified = Namespace + "getlastmodified";
        public static readonly XName PrincipalCollectionSet = Namespace + "principal-collection-set";
        public static readonly XName PrincipalUrl = Namespace + "principal-URL";
        public static readonly XName Prop = Namespace + "prop";
        public static readonly XName PropFind = Namespace + "propfind";
        /// <summary>
        /// Local name is propertyupdate, not proppatch, so field name and element name differ.
        /// </summary>
        public static readonly XName PropPatch = Namespace + "propertyupdate";
        public static readonly XName QuotaAvailableBytes = Namespace + "quota-available-bytes";
        public static readonly XName QuotaUsedBytes = Namespace + "quota-used-bytes";
        public static readonly XName ResourceType = Namespace + "resourcetype";
        public static readonly XName SupportedReportSet = Namespace + "supported-report-set";
        public static readonly XName SupportedPrivilegeSet = Namespace + "supported-privilege-set";
        public static readonly XName Owner = Namespace + "owner";
        public static readonly XName Href = Namespace + "href";
        public static readonly XName Set = Namespace + "set";
        public static readonly XName Acl = Namespace + "acl";
        public static readonly XName Collection = Namespace + "collection";
        public static readonly XName MakeCollection = Namespace + "mkcol";

        /// <summary>
        /// Builds a fresh href element holding the given text, e.g. GetHref("/cal/") serializes as
        /// &lt;href xmlns="DAV:"&gt;/cal/&lt;/href&gt;. Href is read when the delegate runs, not
        /// when it is created.
        /// </summary>
        public static readonly Func<string, XElement> GetHref = (uri) => new XElement(Href, uri);

        /// <summary>
        /// WebDAV verbs outside HttpMethod's predefined set, each created once and reused.
        /// </summary>
        public static class Methods
        {
            public static readonly HttpMethod Copy = new HttpMethod("COPY");
            public static readonly HttpMethod Lock = new HttpMethod("LOCK");
            public static readonly HttpMethod Mkcol = new HttpMethod("MKCOL");
            public static readonly HttpMethod Move = new HttpMethod("MOVE");
            public static readonly HttpMethod Propfind = new HttpMethod("PROPFIND");
            public static readonly HttpMethod Proppatch = new HttpMethod("PROPPATCH");
            public static readonly HttpMethod Unlock = new HttpMethod("UNLOCK");
        }
    }

    /// <summary>
    /// One extension name in its own namespace.
    /// </summary>
    public static class TwistedMatrix
    {
        static readonly XNamespace Namespace = (XNamespace)"http://twistedmatrix.com/xml_namespace/dav/";

        public static readonly XName ResourceClass = Namespace + "resource-class";
    }

    /// <summary>
    /// Calendar color and order names in another extension namespace.
    /// </summary>
    public static class iCal
    {
        static readonly XNamespace Namespace = (XNamespace)"http://apple.com/ns/ical/";

        public static readonly XName CalendarColor = Namespace + "calendar-color";
        public static readonly XName CalendarOrder = Namespace + "calendar-order";
    }
}
