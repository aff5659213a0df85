/*
 * Turns a calendar event's description into displayable HTML and removes a trailing metadata block
 * that starts at the GoogleMetadataPrefix marker. GetFormattedDescription prefers an alternate
 * description property, which it unescapes, and only falls back to the plain Description. That
 * fallback goes to TryGetUnformatterDescription, which uses the injected plain-text-to-HTML
 * converter and, for HTML still carrying the marker, calls SplitEventDescriptionMetadata so that
 * only the metadata part is converted. FilterEventDescription runs the same marker search but
 * throws the metadata away.
 */
using System;
using Ical.Net.CalendarComponents;
using OfficeSuite.Calendar.Core.iCalendar;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Services
{
    internal class EventDescriptionFormatter : IEventDescriptionFormatter, ICalNetDescriptionFormatter
    {
        /// <summary>
        /// Marker where the appended metadata block begins; every search for it is ordinal,
        /// including the string Contains call.
        /// </summary>
        private const string GoogleMetadataPrefix = "-::~:~::~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~:~";

        private readonly IPlainTextToHtmlConverter plainTextToHtmlConverter;

        public EventDescriptionFormatter(IPlainTextToHtmlConverter plainTextToHtmlConverter)
        {
            this.plainTextToHtmlConverter = plainTextToHtmlConverter;
        }

        /// <summary>
        /// Cuts the description at the marker and trims whitespace from what remains, while null or
        /// empty input is returned as is, untrimmed. Example: "Agenda\n\n" followed by the marker
        /// and dial-in text yields "Agenda".
        /// </summary>
        public string FilterEventDescription(string eventDescription)
        {
            string filtered = eventDescription;

            if (!String.IsNullOrEmpty(eventDescription))
            {
                // The blank-line-plus-marker form is tried first so the separating "\n\n" is
                // removed together with the block; only when that form is absent does the bare
                // marker decide the cut.
                int metadataIndex = filtered?.IndexOf("\n\n" + GoogleMetadataPrefix, StringComparison.Ordinal) ?? -1;
                if (metadataIndex >= 0)
                {
                    filtered = filtered?.Remove(metadataIndex);
                }
                else
                {
                    metadataIndex = filtered?.IndexOf(GoogleMetadataPrefix, StringComparison.Ordinal) ?? -1;
                    if (metadataIndex >= 0)
                    {
                        filtered = filtered?.Remove(metadataIndex);
                    }
                }

                filtered = filtered.Trim();
            }

            return filtered;
        }

        /// <summary>
        /// Uses the same two-step search as FilterEventDescription but keeps both halves, without
        /// trimming. The body is the text before the marker; the metadata runs from the cut to the
        /// end and includes the leading "\n\n" when that form matched. With no marker the whole
        /// input is the body and metadata is null.
        /// </summary>
        private (string, string) SplitEventDescriptionMetadata(string eventDescription)
        {
            string metadata = null;
            string filtered = eventDescription;

            if (!String.IsNullOrEmpty(eventDescription))
            {
                int metadataIndex = eventDescription?.IndexOf("\n\n" + GoogleMetadataPrefix, StringComparison.Ordinal) ?? -1;
                if (metadataIndex >= 0)
                {
                    filtered = eventDescription.Substring(0, metadataIndex);
                    metadata = eventDescription.Substring(metadataIndex);
                }
                else
                {
                    metadataIndex = eventDescription?.IndexOf(GoogleMetadataPrefix, StringComparison.Ordinal) ?? -1;
                    if (metadataIndex >= 0)
                    {
                        filtered = eventDescription.Substring(0, metadataIndex);
                        metadata = eventDescription.Substring(metadataIndex);
                    }
                }
            }

            return (filtered, metadata);
        }

        private bool ContainsUnfilteredDescription(string eventDescription)
        {
            return eventDescription?.Contains(GoogleMetadataPrefix) ?? false;
        }

        /// <summary>
        /// Plain text is converted whole with the converter flag false. HTML containing the marker
        /// is rebuilt only when its metadata tail is not HTML: the tail is converted with the flag
        /// true and placed in a word-wrapping div after the untouched HTML body. Any other HTML
        /// comes back unchanged.
        /// </summary>
        private string TryGetUnformatterDescription(string description)
        {
            if (!plainTextToHtmlConverter.IsHtml(description))
            {
                description = plainTextToHtmlConverter.Convert(description, false);
            }
            else if (ContainsUnfilteredDescription(description))
            {
                (string filteredDescription, string metadataDescription) = SplitEventDescriptionMetadata(description);
                if (!plainTextToHtmlConverter.IsHtml(metadataDescription))
                {
                    string convertedMetadataDescription = plainTextToHtmlConverter.Convert(metadataDescription, true);
                    description = $"<html><body>{filteredDescription}" +
                        $"<div style=\"word-wrap: break-word;\">{convertedMetadataDescription}</div>" +
                        $"</body></html>";
                }
            }

            return description;
        }

        /// <summary>
        /// Sources are tried in order. A non-empty X-ALT-DESC value is unescaped and returned. Next
        /// comes an ExtendedAlternativeDescription stored under the FMTTYPE-qualified key, if its
        /// Html is non-empty. Last, the plain Description goes through
        /// TryGetUnformatterDescription.
        /// </summary>
        public string GetFormattedDescription(Organizer.Core.Interfaces.ICalendarEvent calendarEvent)
        {
            string description = calendarEvent.GetPropertyValue("X-ALT-DESC")?.ToString();
            if (String.IsNullOrEmpty(description))
            {
                // submitter didn't send us a text version of the alternate description
                // so check if they sent us the HTML version of the alternate description
                var alternateDescription = calendarEvent.GetPropertyValue("X-ALT-DESC;FMTTYPE=text/html") as ExtendedAlternativeDescription;
                if (alternateDescription != null && !String.IsNullOrEmpty(alternateDescription.Html))
                {
                    description = iCalendarProperties.GetAlternativeDescriptionHtmlUnescaped(alternateDescription.Html);
                }
                else
                {
                    description = TryGetUnformatterDescription(calendarEvent.Description);
                }
            }
            else
            {
                description = iCalendarProperties.GetAlternativeDescriptionHtmlUnescaped(description);
            }

            return description;
        }

        /// <summary>
        /// Same precedence as the overload above, but it reads an Ical.Net CalendarEvent's property
        /// list; the null-conditional chain lets a missing property or value fall through to the
        /// next source.
        /// </summary>
        public string GetFormattedDescription(CalendarEvent calendarEvent)
        {
            string description = calendarEvent.Properties["X-ALT-DESC"]?.Value?.ToString();
            if (String.IsNullOrEmpty(description))
            {
                // submitter didn't send us a text version of the alternate description
                // so check if they sent us the HTML version of the alternate description
                var alternateDescription = calendarEvent.Properties["X-ALT-DESC;FMTTYPE=text/html"]?.Value as ExtendedAlternativeDescription;
                if (alternateDescription != null && !String.IsNullOrEmpty(alternateDescription.Html))
                {
                    description = iCalendarProperties.GetAlternativeDescriptionHtmlUnescaped(alternateDescription.Html);
                }
                else
                {
                    description = TryGetUnformatterDescription(calendarEvent.Description);
                }
            }
            else
            {
                description = iCalendarProperties.GetAlternativeDescriptionHtmlUnescaped(description);
            }

            return description;
        }
    }
}
