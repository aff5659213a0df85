/*
 * Applies the document's pending redactions, then writes an optimized copy. The base class runs
 * this as a step worth two progress fractions. Redaction reports progress as 0..1 and the
 * optimized save as 1..2. With two fractions the base divides by two, so 1.5 becomes 0.75.
 */
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations;

[SupportedOSPlatform("windows10.0.10240")]
public class ApplyRedactOperation(PDF.Document document) : SaveDocumentOperation(document, 2, false)
{
    protected override async Task OnSaveAsync(PDF.Document document, string path,
        CancellationToken cancellationToken, IProgress<double> progress)
    {
        await Document.ApplyRedactAsync()
            .AsTask(cancellationToken, new Progress<double>(v => { progress?.Report(v); }));
        await Document.SaveOptimizedAsync(path, false).AsTask(cancellationToken,
            new Progress<double>(v => { progress?.Report(1 + v); }));
    }
}
