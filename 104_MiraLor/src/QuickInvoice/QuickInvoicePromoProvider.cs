/*
 * Adapts an injected promo to two interfaces. Availability, the Changed event and opening are all
 * forwarded straight to the promo. GetTemplates turns it into at most one file-menu template whose
 * open action is this provider's OpenAsync, so a click ends up in the promo too.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.ResourceResolution;
using MiraLor.Controls.FileMenuWindow.FileNew;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.QuickInvoice;

public sealed class QuickInvoicePromoProvider : IQuickInvoicePromoProvider, IExternalFileMenuTemplateProvider
{
    private readonly IQuickInvoicePromo promo;

    public QuickInvoicePromoProvider(IQuickInvoicePromo promo)
    {
        this.promo = promo ?? throw new ArgumentNullException(nameof(promo));
    }

    public bool IsAvailable => promo.IsAvailable;

    /// <summary>
    /// Handlers are attached to the promo's own event, so the sender they see is whatever the promo
    /// raises with.
    /// </summary>
    public event EventHandler Changed
    {
        add => promo.Changed += value;
        remove => promo.Changed -= value;
    }

    public Task OpenAsync(CancellationToken cancellationToken)
    {
        return promo.OpenAsync(cancellationToken);
    }

    public IEnumerable<ExternalFileMenuTemplate> GetTemplates()
    {
        // Availability is read on each call, so callers see an empty sequence until the promo
        // becomes available and must query again after Changed.
        if (!IsAvailable)
        {
            return Array.Empty<ExternalFileMenuTemplate>();
        }

        // The image is loaded anew on every call that returns a template.
        return [
            new ExternalFileMenuTemplate(
                title: SharedStrings.QuickInvoiceTemplateTitle,
                description: SharedStrings.QuickInvoiceTemplateDescription,
                openAsync: OpenAsync,
                image: DpiAwareImageTools.LoadImageWithExtension("QuickInvoiceTemplate.png"),
                automationId: @"QuickInvoiceItem"
            ),
        ];
    }
}
