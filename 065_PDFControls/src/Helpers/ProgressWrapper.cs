/*
 * Maps a sub-task's progress into one slice of an outer progress as offset + value / parts, so
 * offset 0.5, parts 4 and value 1 report 0.75.
 */
using System;

namespace PDF.Controls.Helpers;

internal class ProgressWrapper : IProgress<float>
{
    private IProgress<float> progress;
    private float offset;
    private int parts;

    public ProgressWrapper(IProgress<float> progress, double offset, int parts)
    {
        this.progress = progress;
        this.offset = (float)offset;
        this.parts = parts;
    }

    public void Report(float value)
    {
        progress.Report(this.offset + value / parts);
    }
}
