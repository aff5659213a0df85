/*
 * Rescales progress values from a sub-task into a slice of an outer progress reporter.
 */
using System;

namespace OfficeSuite.Translation;

internal class NestedProgress : IProgress<float>
{
    private readonly float from;
    private readonly float to;
    private readonly IProgress<float> outerProgress;

    public NestedProgress(float from, float to, IProgress<float> outerProgress)
    {
        this.from = from;
        this.to = to;
        this.outerProgress = outerProgress;
    }

    /// <summary>
    /// Maps the value linearly: with from 0.1 and to 1.0, a report of 0.5 gives 0.55 and 0.87 gives
    /// 0.883. A null outer reporter drops the report.
    /// </summary>
    public void Report(float value)
    {
        outerProgress?.Report(@from + value * (to - @from));
    }
}
