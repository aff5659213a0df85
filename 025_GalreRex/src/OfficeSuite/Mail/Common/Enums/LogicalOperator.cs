/*
 * Pairs And and Or with their uppercase text through Description attributes.
 */
using System.ComponentModel;

namespace OfficeSuite.Mail.Common.Enums
{
    public enum LogicalOperator
    {
        [Description("AND")]
        And = 0,

        [Description("OR")]
        Or = 1
    }
}
