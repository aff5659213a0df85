/*
 * Declares how a view model reports text search hits: two events signal changes, and each query
 * returns hits as sequences of points, with the isNotes flag choosing which text is searched.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PowerPoint
{
    public interface IViewModelFindReplace
    {
        event EventHandler TextSearchResultsChanged;
        event EventHandler CurrentTextSearchResultChanged;

        IEnumerable<IEnumerable<Point>> AllTextSearchResults(bool isNotes);
        IEnumerable<IEnumerable<Point>> CurrentTextSearchResult(bool isNotes);

        void AbortSearch();
    }
}
