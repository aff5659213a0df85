/*
 * Saves a PDF document by handing DoSaveAsync to the document's own SaveAsync as the step that
 * writes the file. DoSaveAsync may first lock form fields and embed annotations, then calls the
 * virtual OnSaveAsync, which subclasses override to change how the file is written. Progress from
 * every step is mapped onto one 0..1 scale. The subclass declares how many units of progress its
 * OnSaveAsync reports, and an embedding step adds one unit in front.
 */
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations;

[SupportedOSPlatform("windows10.0.10240")]
public class SaveDocumentOperation
{
    public PDF.Document Document { get; private set; }
    public int ProgressFractions { get; private set; }
    public bool EmbedAllAnnotations { get; private set; }

    public SaveDocumentOperation(PDF.Document document, int progressFractions, bool embedAllAnnotations = false)
    {
        // At least one fraction is required because every reported value is divided by this count.
        if (progressFractions < 1) throw new ArgumentOutOfRangeException(nameof(progressFractions));

        Document = document;
        ProgressFractions = progressFractions;
        EmbedAllAnnotations = embedAllAnnotations;
    }

    public SaveDocumentOperation(PDF.Document document, bool embedAllAnnotations = false) : this(document, 1,
        embedAllAnnotations)
    {
    }

    public async Task RunAsync(string path, CancellationToken cancellationToken, IProgress<double> progress)
    {
        await Document.SaveAsync(path, DoSaveAsync, cancellationToken, progress);
    }

    private async Task DoSaveAsync(PDF.Document document, string path, CancellationToken cancellationToken,
        IProgress<double> progress)
    {
        if (document.HasAnyIdsMarkedAsQuickSign || !Document.CanSaveWritableForm) document.Form.LockFields();

        var nFractions = ProgressFractions;
        float initialProgress = 0;
        // Embedding all annotations takes priority, and quick-sign embedding runs only when it is
        // off; either adds one fraction. Example: one fraction plus embedding gives two, so
        // embedding fills 0..0.5 and the save fills 0.5..1.
        if (EmbedAllAnnotations)
        {
            nFractions += 1;
            await document.EmbedAnnotationsAsync([], false).AsTask(cancellationToken,
                new Progress<double>(v => { progress?.Report(initialProgress + v / nFractions); }));
            initialProgress += 1f / nFractions;
        }
        else if (document.HasAnyIdsMarkedAsQuickSign)
        {
            nFractions += 1;
            await document.EmbedQuickSignAnnotationsAsync().AsTask(cancellationToken,
                new Progress<double>(v => { progress?.Report(initialProgress + v / nFractions); }));
            initialProgress += 1f / nFractions;
        }

        await OnSaveAsync(document, path, cancellationToken, new Progress<double>(v =>
        {
            progress?.Report(initialProgress + v / nFractions);
        }));
    }

    /// <summary>
    /// Default writer: a plain save that forwards progress unchanged, so it fits a single fraction
    /// reporting 0..1.
    /// </summary>
    protected virtual async Task OnSaveAsync(PDF.Document document, string path, CancellationToken cancellationToken,
        IProgress<double> progress)
    {
        await document.SaveAsync(path, false).AsTask(cancellationToken, progress);
    }
}
