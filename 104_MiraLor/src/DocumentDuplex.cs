/*
 * Lists print duplex choices: one-sided, or two-sided flipped on the long or short edge.
 */
namespace MiraLor
{
    public enum DocumentDuplex
    {
        OneSided = 0,
        TwoSidedLongEdge = 1,
        TwoSidedShortEdge = 2,
    }
}
