/*
 * Declares two logical operators, And and Or, numbered 0 and 1.
 */
namespace OfficeSuite.Organizer.Data
{
    public enum LogicalOperation
    {
        And,
        Or
    }
}
