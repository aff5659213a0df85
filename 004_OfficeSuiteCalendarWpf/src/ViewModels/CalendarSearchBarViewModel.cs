/*
 * Keeps an advanced-search form for calendar items in step with the search text. TryBuildQuery
 * turns each filled text field and each non-blank drop-down choice into a query token and joins
 * them into one string. PopulateAdvancedSearchFilters goes the other way: it parses the current
 * Text with SqlQueryVisitor and copies the first value found for each field back into the matching
 * property, mapping drop-down values onto list entries by key. ClearAdvancedSearchFilters resets
 * every text field to empty and every drop-down to its blank entry. Each read of a list property
 * builds a new collection, so selections are found and compared by the values of their key and
 * label, never by object identity.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using QuareFen.Localization.Resources;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Calendar;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
    /// <summary>
    /// Calendar form of the search bar; the base class supplies Text, SetProperty,
    /// GenerateQueryFromFieldWords and the virtual hooks overridden here.
    /// </summary>
    public class CalendarSearchBarViewModel : SearchBarViewModel
    {
        /// <summary>
        /// Free-text filter values; null or empty means the field adds nothing to the query.
        /// </summary>
        private string from;
        private string to;
        private string subject;
        private string keyword;
        private string body;
        private string location;
        /// <summary>
        /// Drop-down selections stored as (query key, localized label); default(KeyValuePair) holds
        /// (null, null) and means nothing was ever chosen, which differs from the blank entry ("",
        /// "") the lists offer.
        /// </summary>
        private KeyValuePair<string, string> selectedStartDate;
        private KeyValuePair<string, string> selectedEndDate;
        private KeyValuePair<string, string> selectedLastModified;
        private KeyValuePair<string, string> selectedImportance;
        private KeyValuePair<string, string> selectedShowTimeAs;
        private KeyValuePair<string, string> selectedMeetingStatus;
        private KeyValuePair<string, string> selectedIsRecurring;

        /// <summary>
        /// Both alias maps are keyed by lowercased localized labels, so if two labels in the
        /// current language lowercase to the same text, the collection initializer throws
        /// ArgumentException while the view model is being built.
        /// </summary>
        public CalendarSearchBarViewModel(
          IApplication application,
          ISearchSuggestionsService searchSuggestionsService)
          : base(application, searchSuggestionsService)
        {
            // Add alias mappings for meeting status and boolean values:
            MeetingStatusAliasMap = new Dictionary<string, string>
            {
                { OfficeStrings.OSM_ParticipantRole_Chair.ToLower(), "organizer" },   // Organizer
                { OfficeStrings.OSM_Email_Organized.ToLower(), "organizer" },         // Organized
                { OfficeStrings.OSM_Calendar_AppointmentInviteeState_Accepted.ToLower(), "accepted" },
                { OfficeStrings.OSM_Calendar_AppointmentInviteeState_Tentative.ToLower(), "tentative" },
                { OfficeStrings.OSM_Calendar_AppointmentInviteeState_Declined.ToLower(), "declined" },
                { OfficeStrings.OSM_Calendar_AppointmentInviteeState_Pending.ToLower(), "pendingresponse" },
                { OfficeStrings.OSM_Calendar_AppointmentInviteeState_NotResponded.ToLower(), "pendingresponse" }  // Not responded
            };

            // Maps both the dialog yes/no words and the localized true/false words onto the "yes"
            // and "no" keys used by BooleanValues.
            BooleanValuesAliasMap = new Dictionary<string, string>
            {
                { QuareFen.Localization.Resources.SharedStrings.GeneralDialogNoUnderscore_Yes.ToLower(), "yes" },
                { OfficeStrings.OSM_True.ToLower(), "yes" },
                { QuareFen.Localization.Resources.SharedStrings.GeneralDialog_No.ToLower(), "no" },
                { OfficeStrings.OSM_False.ToLower(), "no" }
            };

            // Title and Everywhere are offered for every user; the list is observable so the added
            // entry below reaches bound controls.
            SearchTypes = new ObservableCollection<SearchType>
            {
                SearchType.Title,
                SearchType.Everywhere
            };

            // CurrentAccount is offered only when more than one user account exists; with zero or
            // one account the list keeps two entries.
            if (application.UserAccounts.Count() > 1)
            {
                SearchTypes.Add(SearchType.CurrentAccount);
            }
        }

        /// <summary>
        /// The text properties store the raw form input through the base SetProperty; TryBuildQuery
        /// reads them and PopulateAdvancedSearchFilters and ClearAdvancedSearchFilters write them.
        /// </summary>
        public string From
        {
            get => from;
            set => SetProperty(ref from, value);
        }

        public string To
        {
            get => to;
            set => SetProperty(ref to, value);
        }

        public string Subject
        {
            get => subject;
            set => SetProperty(ref subject, value);
        }

        public string Keyword
        {
            get => keyword;
            set => SetProperty(ref keyword, value);
        }

        public string Body
        {
            get => body;
            set => SetProperty(ref body, value);
        }

        public string Location
        {
            get => location;
            set => SetProperty(ref location, value);
        }

        /// <summary>
        /// Selection properties accept any pair, including one not taken from the lists;
        /// TryBuildQuery writes out only the key, so the label has no effect on the query.
        /// </summary>
        public KeyValuePair<string, string> SelectedStartDate
        {
            get => selectedStartDate;
            set => SetProperty(ref selectedStartDate, value);
        }

        public KeyValuePair<string, string> SelectedEndDate
        {
            get => selectedEndDate;
            set => SetProperty(ref selectedEndDate, value);
        }

        public KeyValuePair<string, string> SelectedLastModified
        {
            get => selectedLastModified;
            set => SetProperty(ref selectedLastModified, value);
        }

        public KeyValuePair<string, string> SelectedImportance
        {
            get => selectedImportance;
            set => SetProperty(ref selectedImportance, value);
        }

        public KeyValuePair<string, string> SelectedShowTimeAs
        {
            get => selectedShowTimeAs;
            set => SetProperty(ref selectedShowTimeAs, value);
        }

        public KeyValuePair<string, string> SelectedMeetingStatus
        {
            get => selectedMeetingStatus;
            set => SetProperty(ref selectedMeetingStatus, value);
        }

        public KeyValuePair<string, string> SelectedIsRecurring
        {
            get => selectedIsRecurring;
            set => SetProperty(ref selectedIsRecurring, value);
        }

        /// <summary>
        /// Importance choices; the key follows "importance:" in the built query, and the first
        /// entry ("", "") is the "no filter" choice that ClearAdvancedSearchFilters selects.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ImportanceValues =>
            new()
            {
                new KeyValuePair<string, string>("", ""),
                new KeyValuePair<string, string>("low", OfficeStrings.OSM_MailListView_ImportanceGroup_LowHeaderText),
                new KeyValuePair<string, string>("normal", OfficeStrings.OSM_MailListView_ImportanceGroup_NormalHeaderText),
                new KeyValuePair<string, string>("high", OfficeStrings.OSM_MailListView_ImportanceGroup_HighHeaderText),
            };

        /// <summary>
        /// Show-as choices; keys are written after "showas:" and looked up again when a parsed
        /// ShowTimeAs or ShowAs value is read back.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ShowAsValues =>
            new()
            {
                new KeyValuePair<string, string>("",""),
                new KeyValuePair<string, string>("free",OfficeStrings.OSM_CalendarAppointmentFree),
                new KeyValuePair<string, string>("tentative", OfficeStrings.OSM_CalendarAppointmentTentative),
                new KeyValuePair<string, string>("busy",OfficeStrings.OSM_CalendarAppointmentBusy),
                new KeyValuePair<string, string>("outofoffice", OfficeStrings.OSM_CalendarAppointmentOutOfOffice),
                new KeyValuePair<string, string>("workingelsewhere", OfficeStrings.OSM_CalendarAppointmentWorkingElsewhere)
            };

        /// <summary>
        /// Meeting-status choices; "pendingresponse" is shown with the Pending label only, although
        /// the alias map also sends the Not responded label to this key.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> MeetingStatusValues =>
            new()
            {
                new KeyValuePair<string, string>("",""),
                new KeyValuePair<string, string>(
                    "organizer", 
                    OfficeStrings.OSM_ParticipantRole_Chair),
                new KeyValuePair<string, string>(
                    "accepted", 
                    OfficeStrings.OSM_Calendar_AppointmentInviteeState_Accepted),
                new KeyValuePair<string, string>(
                    "tentative", 
                    OfficeStrings.OSM_Calendar_AppointmentInviteeState_Tentative),
                new KeyValuePair<string, string>(
                    "declined", 
                    OfficeStrings.OSM_Calendar_AppointmentInviteeState_Declined),
                new KeyValuePair<string, string>(
                    "pendingresponse", 
                    OfficeStrings.OSM_Calendar_AppointmentInviteeState_Pending)
            };

        /// <summary>
        /// Yes/no choices for the recurring filter, labelled with the shared dialog words.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> BooleanValues =>
        new()
        {
            new KeyValuePair<string, string>("", ""),
            new KeyValuePair<string, string>("yes", SharedStrings.GeneralDialogNoUnderscore_Yes),
            new KeyValuePair<string, string>("no", SharedStrings.GeneralDialog_No)
        };

        /// <summary>
        /// Lowercased localized status label to status key; read only when a parsed status is
        /// turned back into a selection.
        /// </summary>
        public Dictionary<string, string> MeetingStatusAliasMap { get; }

        /// <summary>
        /// Lowercased localized yes/true/no/false label to "yes" or "no"; read only when a parsed
        /// recurring value is turned back into a selection.
        /// </summary>
        public Dictionary<string, string> BooleanValuesAliasMap { get; }

        /// <summary>
        /// Relative date ranges for start and end, covering past, current and next periods.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> DateValues =>
        new()
        {
            new KeyValuePair<string, string>("", ""),
            new KeyValuePair<string, string>("today", OfficeStrings.OSM_AdvancedSearch_Date_Today),
            new KeyValuePair<string, string>("tomorrow", OfficeStrings.OSM_AdvancedSearch_Date_Tomorrow),
            new KeyValuePair<string, string>("yesterday", OfficeStrings.OSM_AdvancedSearch_Date_Yesterday),
            new KeyValuePair<string, string>("thisweek", OfficeStrings.OSM_AdvancedSearch_Date_ThisWeek),
            new KeyValuePair<string, string>("nextweek", OfficeStrings.OSM_AdvancedSearch_Date_NextWeek),
            new KeyValuePair<string, string>("lastweek", OfficeStrings.OSM_AdvancedSearch_Date_LastWeek),
            new KeyValuePair<string, string>("thismonth", OfficeStrings.OSM_AdvancedSearch_Date_ThisMonth),
            new KeyValuePair<string, string>("nextmonth", OfficeStrings.OSM_AdvancedSearch_Date_NextMonth),
            new KeyValuePair<string, string>("lastmonth", OfficeStrings.OSM_AdvancedSearch_Date_LastMonth),
            new KeyValuePair<string, string>("thisyear", OfficeStrings.OSM_AdvancedSearch_Date_ThisYear),
            new KeyValuePair<string, string>("nextyear", OfficeStrings.OSM_AdvancedSearch_Date_NextYear),
            new KeyValuePair<string, string>("lastyear", OfficeStrings.OSM_AdvancedSearch_Date_LastYear)
        };

        /// <summary>
        /// Same ranges minus tomorrow, next week, next month and next year, used for the
        /// last-modified filter; a parsed "modified:nextweek" therefore finds no entry and leaves
        /// SelectedLastModified unchanged.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> DatePastValues =>
        new()
        {
            new KeyValuePair<string, string>("", ""),
            new KeyValuePair<string, string>("today", OfficeStrings.OSM_AdvancedSearch_Date_Today),
            new KeyValuePair<string, string>("yesterday", OfficeStrings.OSM_AdvancedSearch_Date_Yesterday),
            new KeyValuePair<string, string>("thisweek", OfficeStrings.OSM_AdvancedSearch_Date_ThisWeek),
            new KeyValuePair<string, string>("lastweek", OfficeStrings.OSM_AdvancedSearch_Date_LastWeek),
            new KeyValuePair<string, string>("thismonth", OfficeStrings.OSM_AdvancedSearch_Date_ThisMonth),
            new KeyValuePair<string, string>("lastmonth", OfficeStrings.OSM_AdvancedSearch_Date_LastMonth),
            new KeyValuePair<string, string>("thisyear", OfficeStrings.OSM_AdvancedSearch_Date_ThisYear),
            new KeyValuePair<string, string>("lastyear", OfficeStrings.OSM_AdvancedSearch_Date_LastYear)
        };

        /// <summary>
        /// Returns the same three suggestions for any input, in the order from, to, subject, each
        /// pairing the input with one field prefix.
        /// </summary>
        protected override SuggestionViewModel[] GetKeywordSuggestions(string input)
        {
            return new SuggestionViewModel[]
            {
                new(input, input, "from: "),
                new(input, input, "to: "),
                new(input, input, "subject: "),
            };
        }

        /// <summary>
        /// Reads Text back into the form; fields with no matching term in the query keep whatever
        /// value they had before, as nothing is cleared here.
        /// </summary>
        public override void PopulateAdvancedSearchFilters()
        {
            string queryString = Text;
            // Parses the current search text; the result carries both the errors and the field
            // metadata used below.
            SqlQueryVisitorResult result = new SqlQueryVisitor().Visit(queryString);
            // If parsing reports any error, no property is touched at all.
            if (!result.Errors.Any())
            {
                // Several field names lead to one property, and only the first keyword returned is
                // kept; any later ones are dropped.
                var fromKeywords = result.Metadata.GetKeywords(
                    "From",
                    "Organizer");
                if (fromKeywords.Any())
                {
                    this.From = fromKeywords.First();
                }

                var toKeywords = result.Metadata.GetKeywords(
                    "To",
                    "Attendees");
                if (toKeywords.Any())
                {
                    this.To = toKeywords.First();
                }

                var subjectKeywords = result.Metadata.GetKeywords(
                    "Subject");
                if (subjectKeywords.Any())
                {
                    this.Subject = subjectKeywords.First();
                }

                var bodyKeywords = result.Metadata.GetKeywords(
                    "Body",
                    "Content",
                    "Contents");
                if (bodyKeywords.Any())
                {
                    this.Body = bodyKeywords.First();
                }

                var locationKeywords = result.Metadata.GetKeywords(
                    "Location",
                    "MeetingLocation");
                if (locationKeywords.Any())
                {
                    this.Location = locationKeywords.First();
                }

                // "ANY" is the field name TryBuildQuery writes for Keyword, so the two stay
                // paired.
                var anyKeywords = result.Metadata.GetKeywords("ANY");
                if (anyKeywords.Any())
                {
                    this.Keyword = anyKeywords.First();
                }

                // Date fields are read as values, not keywords, and must match a list key exactly
                // to be selected.
                var startValues = result.Metadata.GetValues<string>(
                    "start");
                if (startValues.Any())
                {
                    string id = startValues.First();

                    // FirstOrDefault yields (null, null) when no key matches, so the Equals check
                    // below tells "not found" apart from a real entry; for example "start:someday"
                    // leaves SelectedStartDate as it was.
                    var pair = DateValues.FirstOrDefault(x => x.Key == id);
                    if (!pair.Equals(default(KeyValuePair<string, string>)))
                    {
                        this.SelectedStartDate = pair;
                    }
                }

                var endValues = result.Metadata.GetValues<string>(
                    "end");
                if (endValues.Any())
                {
                    string id = endValues.First();

                    var pair = DateValues.FirstOrDefault(x => x.Key == id);
                    if (!pair.Equals(default(KeyValuePair<string, string>)))
                    {
                        this.SelectedEndDate = pair;
                    }
                }

                // Accepts both names, while TryBuildQuery always writes "modified".
                var lastModifiedValues = result.Metadata.GetValues<string>(
                    "modified",
                    "datemodified");
                if (lastModifiedValues.Any())
                {
                    string id = lastModifiedValues.First();

                    var pair = DatePastValues.FirstOrDefault(x => x.Key == id);
                    if (!pair.Equals(default(KeyValuePair<string, string>)))
                    {
                        this.SelectedLastModified = pair;
                    }
                }

                // Only "low", "normal", "high" or the empty key can match an entry.
                var importanceValues = result.Metadata.GetValues<string>(
                    "importance");
                if (importanceValues.Any())
                {
                    string id = importanceValues.First();

                    var pair = ImportanceValues.FirstOrDefault(x => x.Key == id);
                    if (!pair.Equals(default(KeyValuePair<string, string>)))
                    {
                        this.SelectedImportance = pair;
                    }
                }

                // Accepts both names; TryBuildQuery writes "showas".
                var showAs = result.Metadata.GetValues<string>(
                    "ShowTimeAs",
                    "ShowAs");
                if (showAs.Any())
                {
                    string id = showAs.First();

                    var pair = ShowAsValues.FirstOrDefault(x => x.Key == id);
                    if (!pair.Equals(default(KeyValuePair<string, string>)))
                    {
                        this.SelectedShowTimeAs = pair;
                    }
                }

                var statusValues = result.Metadata.GetValues<string>(
                    "MeetingStatus",
                    "Status");
                if (statusValues.Any())
                {
                    string id = statusValues.First();

                    // The parsed status is looked up by exact key in MeetingStatusAliasMap before
                    // it is matched to a list entry; a status key that TryBuildQuery writes, such
                    // as "organizer", is matched as it is. Any other value leaves
                    // SelectedMeetingStatus unchanged.
                    if (MeetingStatusAliasMap.TryGetValue(id,out string? meetingStatusKey) || MeetingStatusAliasMap.ContainsValue(id))
                    {
                        // When the match came from ContainsValue, TryGetValue left
                        // meetingStatusKey null and the raw id is used; e.g. "organizer" is not a
                        // label key, so the lookup uses "organizer" itself and selects the Chair
                        // entry. The dictionary lookup is case-sensitive on the parsed text.
                        var pair = MeetingStatusValues.FirstOrDefault(x => x.Key == (meetingStatusKey ?? id));
                        if (!pair.Equals(default(KeyValuePair<string, string>)))
                        {
                            this.SelectedMeetingStatus = pair;
                        }
                    }
                }

                // The recurring filter is read as a bool, unlike the other drop-downs, which are
                // read as strings.
                var recurringKeywords = result.Metadata.GetValues<bool>(
                    "Recurring",
                    "IsRecurring");
                if (recurringKeywords.Any())
                {
                    bool id = recurringKeywords.First();

                    // The bool becomes "true" or "false" through ToString and ToLower and is then
                    // looked up among the lowercased localized labels; only a label equal to that
                    // text yields a "yes" or "no" key, otherwise SelectedIsRecurring stays
                    // unchanged.
                    if (BooleanValuesAliasMap.TryGetValue(id.ToString().ToLower(), out string? isRecurringKey))
                    {
                        var pair = BooleanValues.FirstOrDefault(x => x.Key == isRecurringKey);
                        if (!pair.Equals(default(KeyValuePair<string, string>)))
                        {
                            this.SelectedIsRecurring = pair;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the query from the form in a fixed field order; returns false with an empty
        /// string when no field is set, and true with the joined tokens otherwise.
        /// </summary>
        protected override bool TryBuildQuery(out string queryString)
        {
            bool filterSet = false;
            queryString = string.Empty;

            StringBuilder sb = new();

            // IsNullOrEmpty lets whitespace-only input through, so such a value still produces a
            // token.
            if (!string.IsNullOrEmpty(this.From))
            {
                // GenerateQueryFromFieldWords turns the field text into the token or tokens for
                // the given field name; each token is prefixed with one space.
                sb.Append(" " + GenerateQueryFromFieldWords(
                    this.From,
                    "from"));
                filterSet = true;
            }

            if (!string.IsNullOrEmpty(this.To))
            {
                sb.Append(" " + GenerateQueryFromFieldWords(
                    this.To,
                    "to"));
                filterSet = true;
            }

            if (!string.IsNullOrEmpty(this.Subject))
            {
                sb.Append(" " + GenerateQueryFromFieldWords(
                    this.Subject,
                    "subject"));
                filterSet = true;
            }

            if (!string.IsNullOrEmpty(this.Keyword))
            {
                // Keyword is written under "ANY", the name PopulateAdvancedSearchFilters reads it
                // from.
                sb.Append(" " + GenerateQueryFromFieldWords(
                    this.Keyword,
                    "ANY"));
                filterSet = true;
            }

            if (!string.IsNullOrEmpty(this.Body))
            {
                sb.Append(" " + GenerateQueryFromFieldWords(
                    this.Body,
                    "body"));
                filterSet = true;
            }

            if (!string.IsNullOrEmpty(this.Location))
            {
                sb.Append(" " + GenerateQueryFromFieldWords(
                    this.Location,
                    "location"));
                filterSet = true;
            }

            // Two checks skip a selection: the default pair (never chosen) and the blank entry
            // (chosen "nothing"); e.g. ("thisweek", label) appends " start:thisweek".
            if (!this.SelectedStartDate.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedStartDate.Key != string.Empty)
                {
                    sb.Append($" start:{this.SelectedStartDate.Key}");
                    filterSet = true;
                }
            }

            if (!this.SelectedEndDate.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedEndDate.Key != string.Empty)
                {
                    sb.Append($" end:{this.SelectedEndDate.Key}");
                    filterSet = true;
                }
            }

            // The key comes from DatePastValues when chosen through the form, but any non-empty
            // key set on the property is written as it stands.
            if (!this.SelectedLastModified.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedLastModified.Key != string.Empty)
                {
                    sb.Append($" modified:{this.SelectedLastModified.Key}");
                    filterSet = true;
                }
            }

            if (!this.SelectedImportance.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedImportance.Key != string.Empty)
                {
                    sb.Append($" importance:{this.SelectedImportance.Key}");
                    filterSet = true;
                }
            }

            if (!this.SelectedShowTimeAs.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedShowTimeAs.Key != string.Empty)
                {
                    sb.Append($" showas:{this.SelectedShowTimeAs.Key}");
                    filterSet = true;
                }
            }

            // Writes the status key such as "accepted", not the localized label, so the text
            // parses the same in every language.
            if (!this.SelectedMeetingStatus.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedMeetingStatus.Key != string.Empty)
                {
                    sb.Append($" status:{this.SelectedMeetingStatus.Key}");
                    filterSet = true;
                }
            }

            // Appends " recurring:yes" or " recurring:no"; PopulateAdvancedSearchFilters reads
            // this field back as a bool.
            if (!this.SelectedIsRecurring.Equals(default(KeyValuePair<string, string>)))
            {
                if (this.SelectedIsRecurring.Key != string.Empty)
                {
                    sb.Append($" recurring:{this.SelectedIsRecurring.Key}");
                    filterSet = true;
                }
            }

            if (filterSet)
            {
                // Only the leading space of the first token is removed; e.g. Subject "plan" and
                // importance "high" give the subject token followed by " importance:high".
                queryString = sb.ToString().TrimStart();
            }
            return filterSet;
        }

        /// <summary>
        /// Selects the blank entry rather than the default pair so the drop-downs show an empty
        /// choice; First throws if a list ever loses its ("", "") entry.
        /// </summary>
        public override void ClearAdvancedSearchFilters()
        {
            this.From = string.Empty;
            this.To = string.Empty;
            this.Subject = string.Empty;
            this.Keyword = string.Empty;
            this.Location = string.Empty;
            this.Body = string.Empty;
            // Each call reads a freshly built list, and the chosen pair is found and stored by its
            // key value.
            this.SelectedStartDate = this.DateValues.First(x => x.Key == string.Empty);
            this.SelectedEndDate = this.DateValues.First(x => x.Key == string.Empty);
            this.SelectedLastModified = this.DatePastValues.First(x => x.Key == string.Empty);
            this.SelectedImportance = this.ImportanceValues.First(x => x.Key == string.Empty);
            this.SelectedShowTimeAs = this.ShowAsValues.First(x => x.Key == string.Empty);
            this.SelectedMeetingStatus = this.MeetingStatusValues.First(x => x.Key == string.Empty);
            this.SelectedIsRecurring = this.BooleanValues.First(x => x.Key == string.Empty);
        }
    }
}
