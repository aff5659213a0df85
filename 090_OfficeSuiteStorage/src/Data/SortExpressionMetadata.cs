/*
 * One sort key: a key-selector expression and its direction, appended in order by OrderBy and
 * ThenBy.
 */
using System.Linq.Expressions;
using OfficeSuite.Framework;

namespace OfficeSuite.Storage.Data
{
    public class SortExpressionMetadata
    {
        public Expression Expression { get; set; }

        public SortDirection SortDirection { get; set; }
    }
}
