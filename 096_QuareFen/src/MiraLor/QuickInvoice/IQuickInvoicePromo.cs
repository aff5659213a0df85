/*
 * Reports whether the invoice promo is available, and raises Changed when that may differ.
 */
namespace MiraLor.QuickInvoice;

public interface IQuickInvoicePromo
{
    event EventHandler Changed;

    bool IsAvailable { get; }

    Task OpenAsync(CancellationToken cancellationToken);
}
