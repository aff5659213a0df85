using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.FileMenuWindow.FileNew;

namespace MiraLor.QuickInvoice;

/// <summary>
/// Provides the File &gt; New template promo entry for Quick Invoice.
/// </summary>
public interface IQuickInvoicePromoProvider : IExternalFileMenuTemplateProvider
{
    /// <summary>
    /// True when the Quick Invoice deep link should be advertised by the File &gt; New menu promo card.
    /// </summary>
    bool IsAvailable { get; }

    /// <summary>
    /// Launches the Quick Invoice template flow.
    /// </summary>
    Task OpenAsync(CancellationToken cancellationToken);
}
