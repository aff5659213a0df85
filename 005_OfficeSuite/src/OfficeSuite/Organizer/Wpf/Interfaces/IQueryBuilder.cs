/*
 * Builds a where-clause string from query options, optionally including the filter columns.
 */
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface IQueryBuilder
{
    string BuildWhere(QueryOptions options, bool includeFilterColumns);
}
