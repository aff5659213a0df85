using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Core.iCalendar
{
    public static class iCalendarProperties
    {
        public const string X_MICROSOFT_FREEBUSY_STATUS = "X-MICROSOFT-CDO-BUSYSTATUS";
        public const string X_MICROSOFT_FREEBUSY_INTENDED_STATUS = "X-MICROSOFT-CDO-INTENDEDSTATUS";
        public const string X_ALT_DESC_KEY = "X-ALT-DESC";
        public const string X_ALT_DESC = X_ALT_DESC_KEY + ";FMTTYPE=text/html";
        public const string X_MICROSOFT_CDO_IMPORTANCE_KEY = "X-MICROSOFT-CDO-IMPORTANCE";
        public const string X_ALT_COMMENT_KEY = "X-ALT-COMMENT";
        public const string X_ALT_COMMENT = X_ALT_COMMENT_KEY + ";FMTTYPE=text/html";
        /// <summary>
        /// Both newline forms end in a space, so only newline-plus-space sequences are matched when
        /// converting back.
        /// </summary>
        private const string ESCAPED_NEW_LINE = "\\n ";
        private const string UNESCAPED_NEW_LINE = "\n ";
        /// <summary>
        /// Found in iOS, iCloud, Zimbra, Yahoo. This is the URL for Zoom conference link
        /// </summary>
        public const string X_ONLINE_MEETING = "X-ONLINE-MEETING";

        /// <summary>
        /// Found in Google iCloud . This is the URL for Zoom conference link
        /// </summary>
        public const string X_MAILCLIENT_ONLINE_MEETING = "X-MAILCLIENT-ONLINE-MEETING";

        /// <summary>
        /// Found in Outlook365. This is the URL for MsTeams conference link
        /// </summary>
        public const string X_MICROSOFT_SKYPETEAMSMEETINGURL = "X-MICROSOFT-SKYPETEAMSMEETINGURL";
        /// <summary>
        /// Found in Outlook365
        /// </summary>
        public const string X_MICROSOFT_SKYPETEAMSPROPERTIES = "X-MICROSOFT-SKYPETEAMSPROPERTIES";
        /// <summary>
        /// Found in Zimbra, iOS. This is the URL for Zoom conference link
        /// </summary>
        public const string X_ONLINE_MEETING_PROPERTIES = "X-ONLINE-MEETING-PROPERTIES";
        /// <summary>
        /// Found in Outlook365
        /// </summary>
        public const string X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL = "X-MICROSOFT-SCHEDULINGSERVICEUPDATEURL";
        /// <summary>
        /// Found in Kiwi. This is the URL for MsTeams conference link
        /// </summary>
        public const string X_ONLINE_MEETING_UPDATE = "X-ONLINE-MEETING-UPDATE";
        /// <summary>
        /// Found in Outlook365
        /// </summary>
        public const string X_MICROSOFT_ONLINEMEETINGCONFLINK = "X-MICROSOFT-ONLINEMEETINGCONFLINK";
        /// <summary>
        /// Found in Zimbra, Bedestream. This is the URL for Zoho conference link
        /// </summary>
        public const string X_ONLINE_MEETING_CONFLINK = "X-ONLINE-MEETING-CONFLINK";
        /// <summary>
        /// Values must stay unique, because the reverse lookup by status name takes the first entry
        /// that matches.
        /// </summary>
        private static Dictionary<EventTransparency, string> MicrosoftEventTransparency = new()
        {
            { EventTransparency.Opaque, "BUSY"}, 
            { EventTransparency.Tentative, "TENTATIVE" },
            { EventTransparency.Transparent, "FREE"},
            { EventTransparency.OutOfOffice, "OOF" },
            { EventTransparency.WorkingElsewhere, "WORKINGELSEWHERE" },
        };

        public static string GetTransparencyStatusExtended(EventTransparency transparency)
        {
            if (MicrosoftEventTransparency.TryGetValue(transparency, out var extendedTransparency))
            {
                return extendedTransparency;
            }

            // Any transparency missing from the table is written as "BUSY".
            return MicrosoftEventTransparency[EventTransparency.Opaque];
        }

        public static string GetAlternativeDescriptionHtml(string description, bool unescapeNewLines = false)
        {
            var htmlDescription = string.Empty;

            if (!string.IsNullOrEmpty(description))
            {
                // CRLF is folded to LF first, so a Windows line break gives one escape and not
                // two. For example, "a\r\nb" becomes a, backslash, n, space, b.
                var data = description.Replace("\r\n", "\n").Replace("\n", ESCAPED_NEW_LINE);

                if (unescapeNewLines)
                {
                    // Turns the escapes just added back into Environment.NewLine, dropping the
                    // trailing space, so no escape sequence is left in the result.
                    var newLines = data.Split(new string[] { ESCAPED_NEW_LINE }, StringSplitOptions.None).ToList();
                    data = string.Join(Environment.NewLine, newLines);
                }

                htmlDescription = data;
            }

            return htmlDescription;
        }

        public static string GetAlternativeDescriptionHtmlUnescaped(string xAltDescription)
        {
            var htmlDescription = string.Empty;

            if (!string.IsNullOrEmpty(xAltDescription))
            {
                // A newline that is not followed by a space is left unchanged.
                htmlDescription = xAltDescription.Replace(UNESCAPED_NEW_LINE, "\n");
            }

            return htmlDescription;
        }

        public static EventTransparency GetTransparencyStatusExtended(
            string eventTransparency,
            EventTransparency defaultValue)
        {
            // The match ignores case, and null or unknown input matches nothing. In that case
            // FirstOrDefault yields a default pair whose Key is the enum's zero value.
            var transparencyEntry = MicrosoftEventTransparency
                .FirstOrDefault(kvp => kvp.Value.Equals(eventTransparency, StringComparison.InvariantCultureIgnoreCase));

            var transparency = transparencyEntry.Key;

            // This fallback only works while UNDEFINED is the enum's zero value.
            if (transparency == EventTransparency.None)
            {
                transparency = defaultValue;
            }

            return transparency;
        }
    }
}
