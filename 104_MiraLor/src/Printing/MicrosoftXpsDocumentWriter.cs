/*
 * Adapts a WPF XpsDocumentWriter to the IXpsDocumentWriter interface by re-raising each of its
 * events with this adapter as sender, and by repackaging progress numbers in
 * PrintProgressChangedEventArgs. WriteAsync starts the asynchronous write and then links the
 * caller's cancellation token to CancelAsync. The completion and cancel handlers dispose that
 * link, so a token that fires later no longer reaches the writer.
 */
using System;
using System.Threading;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;

namespace MiraLor.Printing;

public class MicrosoftXpsDocumentWriter : IXpsDocumentWriter
{
    private readonly XpsDocumentWriter xpsDocumentWriter;
    /// <summary>
    /// Replaced on each WriteAsync call and disposed by the completed or cancelled handler.
    /// </summary>
    private CancellationTokenRegistration cancellationRegistration;

    public event EventHandler<WritingCompletedEventArgs>? WritingCompleted;
    public event EventHandler<WritingPrintTicketRequiredEventArgs>? WritingPrintTicketRequired;
    public event EventHandler<WritingCancelledEventArgs>? WritingCancelled;
    public event EventHandler<PrintProgressChangedEventArgs>? WritingProgressChanged;

    public MicrosoftXpsDocumentWriter(
        XpsDocumentWriter xpsDocumentWriter
        )
    {
        this.xpsDocumentWriter = xpsDocumentWriter;

        this.xpsDocumentWriter.WritingCompleted += (s, e) =>
        {
            cancellationRegistration.Dispose();
            WritingCompleted?.Invoke(this, e);
        };
        this.xpsDocumentWriter.WritingPrintTicketRequired += (s, e) => WritingPrintTicketRequired?.Invoke(this, e);
        this.xpsDocumentWriter.WritingCancelled += (s, e) =>
        {
            cancellationRegistration.Dispose();
            WritingCancelled?.Invoke(this, e);
        };
        this.xpsDocumentWriter.WritingProgressChanged += (s, e) => WritingProgressChanged?.Invoke(this, new PrintProgressChangedEventArgs(e.Number));
    }

    public void WriteAsync(XpsDocumentWriterData data, CancellationToken cancellationToken)
    {
        // The overload that takes a ticket is used only when one is supplied.
        if (data.PrintTicket is null)
        {
            xpsDocumentWriter.WriteAsync(data.FixedDocumentSequence);
        }
        else
        {
            xpsDocumentWriter.WriteAsync(data.FixedDocumentSequence, data.PrintTicket);
        }

        // Registration happens after the write has started. If the token is already cancelled,
        // Register runs the callback at once, so CancelAsync is called immediately.
        cancellationRegistration = cancellationToken.Register(() => xpsDocumentWriter.CancelAsync());
    }
}
