/*
 * Keeps a recent-search history in application settings and returns matches newest first. The list
 * is loaded once from the serialized setting, with the newest entries at the end, and every
 * AddSuggestion writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Storage.Collections;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Core.Services
{
    internal class SearchSuggestionsService : ISearchSuggestionsService
    {
        private readonly IApplicationSettingsService applicationSettingsService;

        private List<string>? cache = null;

        private readonly int MaxSuggestionsToShow = 5;
        private readonly int MaxSuggestionsToStore = 100;

        public SearchSuggestionsService(IApplicationSettingsService applicationSettingsService)
        {
            this.applicationSettingsService = applicationSettingsService;
        }

        private void InitializeCache()
        {
            if (this.cache == null)
            {
                SingleColumnStringCollection collection = new SingleColumnStringCollection();
                collection.SerializedValue = this.applicationSettingsService.GetValue(ApplicationSettingsDefinitions.SearchSuggestions);
                this.cache = collection.ToList();
            }
        }

        private void SaveSuggestions()
        {
            if (this.cache != null)
            {
                // Converts the list back through the collection type's explicit conversion to
                // obtain its serialized form.
                SingleColumnStringCollection collection = (SingleColumnStringCollection)this.cache;
                this.applicationSettingsService.SetValue(ApplicationSettingsDefinitions.SearchSuggestions, collection.SerializedValue);
            }
        }

        public IEnumerable<string> GetSuggestions(string input)
        {
            this.InitializeCache();
            // The query is lazy, so the cache list is read only when the caller enumerates the
            // result. Reversing puts the newest first, e.g. stored "a", "b", "c" yields "c", "b",
            // "a".
            var suffix = this.cache!.AsEnumerable<string>().Reverse();
            if (!string.IsNullOrEmpty(input))
            {
                var lowerInput = input.ToLower();
                // Case-insensitive substring match, so input "Rep" matches "weekly report".
                suffix = suffix.Where<string>(x => x.ToLower().Contains(lowerInput));
            }

            suffix = suffix.Take<string>(this.MaxSuggestionsToShow);
            return suffix;
        }

        public void AddSuggestion(string suggestion)
        {
            if (!string.IsNullOrEmpty(suggestion))
            {
                this.InitializeCache();
                // Removes any earlier entry that differs only in case, so a repeated search moves
                // to the newest position instead of appearing twice.
                this.cache!.RemoveAll(x => string.Compare(x, suggestion, StringComparison.InvariantCultureIgnoreCase) == 0);
                this.cache.Add(suggestion);
                if (this.cache.Count > this.MaxSuggestionsToStore)
                {
                    // Keeps only the newest entries, e.g. 101 entries skip 1 and the oldest is
                    // dropped.
                    this.cache = this.cache.Skip<string>(this.cache.Count - this.MaxSuggestionsToStore).ToList<string>();
                }

                this.SaveSuggestions();
            }
        }
    }
}
