/*
 * Four ordinary values from 0 to 3, where All is simply 3 and not a combination of flags.
 */
namespace MiraLor.Utils.ValueConverters
{
    public enum FlowDirectionProblem
    {
        LTRString,
        Brackets,
        MarkAfter,
        All
    }
}
