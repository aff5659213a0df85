/*
 * Saves the document in optimized form, passing the stored compression options and content-stream
 * decoding flag to SaveOptimizedAsync in place of the base class's plain save. Both constructors
 * set one progress fraction and no forced annotation embedding.
 */
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations;

[SupportedOSPlatform("windows10.0.10240")]
public class SaveOptimizedOperation : SaveDocumentOperation
{
    private PDF.CompressionOptions CompressionOptions { get; set; }
    private bool DecodeContentStreams { get; set; }

    public SaveOptimizedOperation(PDF.Document document, PDF.CompressionOptions options,
        bool decodeContentStreams = false) : base(document, false)
    {
        CompressionOptions = options;
        DecodeContentStreams = decodeContentStreams;
    }

    /// <summary>
    /// CompressionOptions keeps its default value here.
    /// </summary>
    public SaveOptimizedOperation(PDF.Document document) : base(document, false)
    {
        DecodeContentStreams = false;
    }

    protected override async Task OnSaveAsync(PDF.Document document, string path, CancellationToken cancellationToken,
        IProgress<double> progress)
    {
        await document.SaveOptimizedAsync(path, DecodeContentStreams, CompressionOptions)
            .AsTask(cancellationToken, progress);
    }
}
