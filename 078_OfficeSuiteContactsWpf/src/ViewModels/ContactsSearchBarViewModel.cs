/*
 * Contacts search bar that offers AllFolders and CurrentFolder searches, and adds AllAccounts when
 * more than one user account exists. It also holds five advanced filter fields: email, full name,
 * first name, last name and keyword. PopulateAdvancedSearchFilters parses the current Text with
 * SqlQueryVisitor and copies the first value found for each field into the matching property.
 * TryBuildQuery works the other way and joins the non-empty fields into one query string.
 * ClearAdvancedSearchFilters empties all five fields.
 */
using OfficeSuite.Mail.QueryLanguage.Contacts;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Linq;
using System.Text;

namespace OfficeSuite.Contacts.Wpf.ViewModels
{
    public class ContactsSearchBarViewModel : SearchBarViewModel
    {
        private string email;
        private string fullName;
        private string firstName;
        private string lastName;
        private string keyword;

        public ContactsSearchBarViewModel(IApplication application, ISearchSuggestionsService searchSuggestionsService) : base(application, searchSuggestionsService)
        {
            SearchTypes = [
                Organizer.Core.Enums.SearchType.AllFolders,
                Organizer.Core.Enums.SearchType.CurrentFolder];

            // AllAccounts is offered only when there are two or more user accounts, for example
            // two accounts give three search types.
            if (application.UserAccounts.Count() > 1)
            {
                SearchTypes.Add(SearchType.AllAccounts);
            }
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public string FullName
        {
            get => fullName;
            set => SetProperty(ref fullName, value);
        }

        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        public string Keyword
        {
            get => keyword;
            set => SetProperty(ref keyword, value);
        }

        /// <summary>
        /// Offers the typed input once under each of three field prefixes; for input "ann" the user
        /// sees it offered after "mail: ", "firstName: " and "lastName: ".
        /// </summary>
        protected override SuggestionViewModel[] GetKeywordSuggestions(string input)
        {
            return new SuggestionViewModel[]
            {
                new SuggestionViewModel(input, input, "mail: "),
                new SuggestionViewModel(input, input, "firstName: "),
                new SuggestionViewModel(input, input, "lastName: "),
            };
        }

        public override void PopulateAdvancedSearchFilters()
        {
            string query = Text;
            var visitor = new SqlQueryVisitor();
            var queryResult = visitor.Visit(query);

            // If the text does not parse, every filter field keeps its previous value.
            if (queryResult.Errors.Any())
            {
                return;
            }

            // An email value can come from either the "mail" or the "e-maillist" keyword, and only
            // the first one found is used; a field with no match keeps its current value rather
            // than being cleared.
            var mails = queryResult.Metadata.GetKeywords("mail", "e-maillist");
            if (mails.Any())
            {
                this.Email = mails.First();
            }

            var fullNames = queryResult.Metadata.GetKeywords("FullName");
            if (fullNames.Any())
            {
                this.FullName = fullNames.First();
            }

            var firstNames = queryResult.Metadata.GetKeywords("FirstName");
            if (firstNames.Any())
            {
                this.FirstName = firstNames.First();
            }

            var lastNames = queryResult.Metadata.GetKeywords("LastName");
            if (lastNames.Any())
            {
                this.LastName = lastNames.First();
            }

            // "ANY" collects terms that are not tied to a field and fills the Keyword box.
            var keywords = queryResult.Metadata.GetKeywords("ANY");
            if (keywords.Any())
            {
                this.Keyword = keywords.First();
            }
        }

        /// <summary>
        /// Each non-empty field adds a space-led fragment from GenerateQueryFromFieldWords, in the
        /// order mail, fullname, firstname, ANY, lastname, and the leading space is then trimmed.
        /// For example, Email and LastName set give "&lt;mail fragment&gt; &lt;lastname
        /// fragment&gt;".
        /// </summary>
        protected override bool TryBuildQuery(out string queryString)
        {
            var hasFilter = false;
            // The out value has to be set on every path; it stays empty and false is returned when
            // all five fields are null or empty.
            queryString = string.Empty;
            StringBuilder queryBuilder = new();

            if (!string.IsNullOrEmpty(Email))
            {
                queryBuilder.Append($" {this.GenerateQueryFromFieldWords(Email, "mail")}");
                hasFilter = true;
            }

            if (!string.IsNullOrEmpty(FullName))
            {
                queryBuilder.Append($" {this.GenerateQueryFromFieldWords(FullName, "fullname")}");
                hasFilter = true;
            }

            if (!string.IsNullOrEmpty(FirstName))
            {
                queryBuilder.Append($" {this.GenerateQueryFromFieldWords(FirstName, "firstname")}");
                hasFilter = true;
            }

            if (!string.IsNullOrEmpty(Keyword))
            {
                queryBuilder.Append($" {this.GenerateQueryFromFieldWords(Keyword, "ANY")}");
                hasFilter = true;
            }

            if (!string.IsNullOrEmpty(LastName))
            {
                queryBuilder.Append($" {this.GenerateQueryFromFieldWords(LastName, "lastname")}");
                hasFilter = true;
            }

            if (hasFilter)
            {
                queryString = queryBuilder.ToString().TrimStart();
            }

            return hasFilter;
        }

        /// <summary>
        /// Uses empty strings, which TryBuildQuery skips just as it skips null.
        /// </summary>
        public override void ClearAdvancedSearchFilters()
        {
            Email = string.Empty;
            FullName = string.Empty;
            FirstName = string.Empty;
            Keyword = string.Empty;
            LastName = string.Empty;
        }
    }
}
