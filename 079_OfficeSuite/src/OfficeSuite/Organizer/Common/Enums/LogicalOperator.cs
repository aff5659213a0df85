/*
 * An And/Or combinator whose Description attributes hold the upper-case keyword text.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.Common.Enums
{
    public enum LogicalOperator
    {
        [Description("AND")] And = 0,
        [Description("OR")] Or
    }
}
