/*
 * Quick invoice configuration source with a Changed event for refreshes.
 */
namespace MiraLor.TagManager.Providers.QuickInvoice;

public interface IQuickInvoiceConfigProvider : IChangeable
{
    QuickInvoiceConfiguration GetQuickInvoiceConfiguration();
}
