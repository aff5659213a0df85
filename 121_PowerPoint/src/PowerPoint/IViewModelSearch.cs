/*
 * Contract for a view model that reports text search results as point sequences, signals changes
 * through events, and can abort searching.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PowerPoint
{
    public interface IViewModelSearch
    {
        event EventHandler TextSearchChanged;
        event EventHandler CurrentTextSearchResultChanged;

        IEnumerable<IEnumerable<Point>> AllTextSearchResults { get; }
        IEnumerable<IEnumerable<Point>> CurrentTextSearchResult { get; }

        void AbortSearch();
    }
}
