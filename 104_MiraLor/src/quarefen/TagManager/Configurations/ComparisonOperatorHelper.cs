using System;
using MiraLor.Promotions;

namespace QuareFen.TagManager.Configurations
{
    public static class ComparisonOperatorHelper
    {
        /// <summary>
        /// Whether version stands to the given one as the operator says (version &gt;= 1.2 for GreaterThanOrEqual
        /// and 1.2); None holds for any version.
        /// </summary>
        public static bool CompareVersions(Version version, Version comparedTo, ComparisonOperator comparisonOperator)
        {
            int comparison = version.CompareTo(comparedTo);

            return comparisonOperator switch
            {
                ComparisonOperator.Equal => comparison == 0,
                ComparisonOperator.NotEqual => comparison != 0,
                ComparisonOperator.LessThan => comparison < 0,
                ComparisonOperator.LessThanOrEqual => comparison <= 0,
                ComparisonOperator.GreaterThan => comparison > 0,
                ComparisonOperator.GreaterThanOrEqual => comparison >= 0,
                _ => true,
            };
        }
    }
}
