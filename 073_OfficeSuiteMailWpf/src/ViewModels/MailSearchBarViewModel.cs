/*
 * Holds the mail advanced-search form and converts between it and the query text.
 * PopulateAdvancedSearchFilters parses the base class's Text with SqlQueryVisitor and copies the
 * first value found for each field into the form properties. TryBuildQuery goes the other way,
 * joining each filled-in field into one space-separated query string. ClearAdvancedSearchFilters
 * resets the form. The constructor chooses which search scopes are offered, adding all accounts
 * only when more than one user account exists.
 */
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using OfficeStrings = OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailSearchBarViewModel : SearchBarViewModel
    {
        /// <summary>
        /// Backing fields for the advanced-search filters; each is written only through SetProperty
        /// in its matching property.
        /// </summary>
        private string from;
        private string to;
        private string subject;
        private string body;
        private string keyword;
        /// <summary>
        /// The default pair (null key) means no date was ever chosen, while the empty-key entry of
        /// ReceivedValues means none was picked explicitly; TryBuildQuery treats both as no date
        /// filter.
        /// </summary>
        private KeyValuePair<string, string> selectedReceivedValue;
        private bool hasAttachments;

        public MailSearchBarViewModel(IApplication application, ISearchSuggestionsService searchSuggestionsService) : base(application, searchSuggestionsService)
        {
            // The current noun, folder and account scopes are always offered, in this order.
            SearchTypes = new ObservableCollection<SearchType>
            {
                SearchType.CurrentNoun,
                SearchType.CurrentFolder,
                SearchType.CurrentAccount,
            };

            // AllAccounts is appended last only for two or more accounts, so one account gives
            // three scopes and two accounts give four.
            if (application.UserAccounts.Count() > 1)
                SearchTypes.Add(SearchType.AllAccounts);
        }

        /// <summary>
        /// The contact's e-mail address has to contain this string
        /// </summary>
        public string From
        {
            get
            {
                return from;
            }
            set
            {
                SetProperty(ref from, value);
            }
        }

        /// <summary>
        /// The recepient's e-mail address has to contain this string
        /// </summary>
        public string To
        {
            get
            {
                return to;
            }
            set
            {
                SetProperty(ref to, value);
            }
        }

        /// <summary>
        /// The subject contains this string
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                SetProperty(ref subject, value);
            }
        }

        /// <summary>
        /// The body contains this string
        /// </summary>
        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                SetProperty(ref body, value);
            }
        }

        /// <summary>
        /// The e-mail contains the keyword
        /// </summary>
        public string Keyword
        {
            get
            {
                return keyword;
            }
            set
            {
                SetProperty(ref keyword, value);
            }
        }

        /// <summary>
        /// Each read builds a new collection, so any matching against it relies on KeyValuePair
        /// value equality. The key is the token written after received: in queries, and the value
        /// is the localized label. The leading empty pair stands for no date filter.
        /// </summary>
        public virtual ObservableCollection<KeyValuePair<string, string>> ReceivedValues
        {
            get
            {
                var values = new ObservableCollection<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>(string.Empty, string.Empty),
                    new KeyValuePair<string, string>("today", OfficeStrings.OSM_AdvancedSearch_Date_Today),
                    new KeyValuePair<string, string>("yesterday", OfficeStrings.OSM_AdvancedSearch_Date_Yesterday),
                    new KeyValuePair<string, string>("lastweek", OfficeStrings.OSM_AdvancedSearch_Date_LastWeek),
                    new KeyValuePair<string, string>("lastmonth", OfficeStrings.OSM_AdvancedSearch_Date_LastMonth),
                    new KeyValuePair<string, string>("lastyear", OfficeStrings.OSM_AdvancedSearch_Date_LastYear),
                    new KeyValuePair<string, string>("thisweek", OfficeStrings.OSM_AdvancedSearch_Date_ThisWeek),
                    new KeyValuePair<string, string>("thismonth", OfficeStrings.OSM_AdvancedSearch_Date_ThisMonth),
                    new KeyValuePair<string, string>("thisyear", OfficeStrings.OSM_AdvancedSearch_Date_ThisYear),
                };

                return values;
            }
        }

        /// <summary>
        /// Returns the same three suggestions for any input, each built from the typed input twice
        /// plus one of the from:, to: or subject: prefixes.
        /// </summary>
        protected override SuggestionViewModel[] GetKeywordSuggestions(string input)
        {
            var mailFieldSuggestions = new SuggestionViewModel[]
            {
                new SuggestionViewModel(input, input, "from: "),
                new SuggestionViewModel(input, input, "to: "),
                new SuggestionViewModel(input, input, "subject: ")
            };

            return mailFieldSuggestions;
        }

        /// <summary>
        /// Email was received/sent at this time period
        /// </summary>
        public KeyValuePair<string, string> SelectedReceivedValue
        {
            get
            {
                return selectedReceivedValue;
            }
            set
            {
                SetProperty(ref selectedReceivedValue, value);
            }
        }

        /// <summary>
        /// Email has attachments
        /// </summary>
        public bool HasAttachments
        {
            get
            {
                return hasAttachments;
            }
            set
            {
                SetProperty(ref hasAttachments, value);
            }
        }

        /// <summary>
        /// Resets all advanced search filters to their respective default values
        /// </summary>
        public override void ClearAdvancedSearchFilters()
        {
            // The text fields become empty strings rather than null; TryBuildQuery treats both
            // alike through IsNullOrEmpty.
            this.From = string.Empty;
            this.To = string.Empty;
            this.Subject = string.Empty;
            this.Body = string.Empty;
            this.Keyword = string.Empty;
            // First cannot throw here, because ReceivedValues always contains the empty-key entry.
            this.SelectedReceivedValue = ReceivedValues.First(x => x.Key == string.Empty);
            this.HasAttachments = false;
        }

        public override void PopulateAdvancedSearchFilters()
        {
            var input = this.Text;

            var visitor = new SqlQueryVisitor();
            var queryResult = visitor.Visit(input);

            // If parsing reports any error, the form is left as it was. On success, a field whose
            // keyword is absent also keeps its earlier value, because nothing is cleared first.
            if (!queryResult.Errors.Any())
            {
                // Only the first keyword found for a field is used.
                var fromKeywords = queryResult.Metadata.GetKeywords("From");
                if (fromKeywords.Any())
                {
                    From = fromKeywords.First();
                }

                var toKeywords = queryResult.Metadata.GetKeywords("To");
                if (toKeywords.Any())
                {
                    To = toKeywords.First();
                }

                var subjectKeywords = queryResult.Metadata.GetKeywords("Subject");
                if (subjectKeywords.Any())
                {
                    Subject = subjectKeywords.First();
                }

                // Body is filled from any of three names: Body, contents or content.
                var bodyKeywords = queryResult.Metadata.GetKeywords("Body", 
                    "contents", "content");
                if (bodyKeywords.Any())
                {
                    Body = bodyKeywords.First();
                }

                // ANY is the same field name that TryBuildQuery writes for Keyword, so a query
                // built there is read back here.
                var keywordKeywords = queryResult.Metadata.GetKeywords("ANY");
                if (keywordKeywords.Any())
                {
                    Keyword = keywordKeywords.First();
                }

                // The date may appear under received, sent or date, although TryBuildQuery only
                // ever writes received.
                var receivedValues = queryResult.Metadata.GetValues<string>("received", 
                    "sent", "date");
                if (receivedValues.Any())
                {
                    // The first value is looked up among the ReceivedValues keys. An unknown token
                    // yields default(KeyValuePair), which the check below rejects, so the current
                    // selection stays.
                    var pair = ReceivedValues.FirstOrDefault(x => x.Key == receivedValues.First());
                    if (!default(KeyValuePair<string, string>).Equals(pair))
                        SelectedReceivedValue = pair;
                }

                // Either hasattachment or hasattachments is accepted, and the first value found is
                // assigned directly, so a false value clears the checkbox.
                var hasAttachmentValues = queryResult.Metadata.GetValues<bool>("hasattachment", 
                    "hasattachments");
                if (hasAttachmentValues.Any())
                {
                    HasAttachments = hasAttachmentValues.First();
                }
            }
        }

        protected override bool TryBuildQuery(out string queryString)
        {
            // hasAnyFilters decides both the return value and whether queryString is replaced;
            // with no filters, queryString stays empty and false is returned.
            bool hasAnyFilters = false;
            queryString = string.Empty;

            var generatedQuery = new StringBuilder();

            // Each filled field adds a leading space plus the fragment from
            // GenerateQueryFromFieldWords for that text and field name, in the fixed order from,
            // to, subject, body, ANY.
            if (!string.IsNullOrEmpty(From))
            {
                generatedQuery.Append($" {this.GenerateQueryFromFieldWords(From, "from")}");
                hasAnyFilters = true;
            }

            if (!string.IsNullOrEmpty(To))
            {
                generatedQuery.Append($" {this.GenerateQueryFromFieldWords(To, "to")}");
                hasAnyFilters = true;
            }

            if (!string.IsNullOrEmpty(Subject))
            {
                generatedQuery.Append($" {this.GenerateQueryFromFieldWords(Subject, "subject")}");
                hasAnyFilters = true;
            }

            if (!string.IsNullOrEmpty(Body))
            {
                generatedQuery.Append($" {this.GenerateQueryFromFieldWords(Body, "body")}");
                hasAnyFilters = true;
            }

            if (!string.IsNullOrEmpty(Keyword))
            {
                generatedQuery.Append($" {this.GenerateQueryFromFieldWords(Keyword, "ANY")}");
                hasAnyFilters = true;
            }

            // Both a never-set selection and the explicit empty entry are skipped, so only a real
            // date key adds a filter; for example, choosing the lastweek entry appends
            // received:lastweek.
            if (!default(KeyValuePair<string, string>).Equals(SelectedReceivedValue))
            {
                var pair = SelectedReceivedValue;
                if (pair.Key != string.Empty)
                {
                    generatedQuery.Append($" received:{SelectedReceivedValue.Key}");
                    hasAnyFilters = true;
                }
            }

            if (HasAttachments)
            {
                // The attachment filter is only written as yes; when HasAttachments is false,
                // nothing is added.
                generatedQuery.Append(" hasattachments:yes");
                hasAnyFilters = true;
            }

            if(hasAnyFilters)
            {
                // TrimStart removes the space before the first fragment, so " received:today
                // hasattachments:yes" becomes "received:today hasattachments:yes".
                queryString = generatedQuery.ToString().TrimStart();
            }

            return hasAnyFilters;
        }
    }
}
