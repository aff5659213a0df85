/*
 * Cart-upgrade request data layered on the shared payment fields; the checkout URL and in-app
 * value must be set.
 */
using System.Collections.Generic;
using QuareFen.BrivoVia.Data;

namespace MiraLor.OfficeSuiteUrl.WebParams;

public record CartUpgradeParams : PaymentCommonParams
{
    public required string CheckoutUrl { get; init; }
    public required string InApp { get; init; }
    public string SubscriptionId { get; init; }
    /// <summary>
    /// Defaults keep unset values usable: one item, and empty add-on lists rather than null.
    /// </summary>
    public int Quantity { get; init; } = 1;
    public IReadOnlyList<string> AddOns { get; init; } = [];
    public IReadOnlyList<string> SelectedAddOns { get; init; } = [];
    public bool IgnoreGlobalDiscounts { get; init; }
}
