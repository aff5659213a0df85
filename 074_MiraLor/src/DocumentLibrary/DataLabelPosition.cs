namespace DocumentLibrary
{
    /// <summary>
    /// Where the engine puts a chart's data labels: notSet when none is chosen, then the positions in the order of
    /// the chart format's label positions (best fit, bottom, centre, inside base, inside end, left, outside end, right,
    /// top).
    /// </summary>
    public enum DataLabelPosition
    {
        notSet = -1,
        bestFit,
        b,
        ctr,
        inBase,
        inEnd,
        l,
        outEnd,
        r,
        t,
    }
}
