using System.Collections.Generic;

namespace QuareFen.Monetization.Purchases
{
    /// <summary>
    /// A cart the user left without paying: what it offered, so a reminder can reopen it.
    /// </summary>
    public class AbandonedCart
    {
        public AbandonedCart(string inApp, string flow, string discountCode, bool hasTrial, string abTestGroup)
        {
            InApp = inApp;
            Flow = flow;
            DiscountCode = discountCode;
            HasTrial = hasTrial;
            AbTestGroup = abTestGroup;
        }

        public string InApp { get; }

        public string Flow { get; }

        public string DiscountCode { get; }

        public bool HasTrial { get; }

        public string AbTestGroup { get; }

        public IReadOnlyList<string> AddOns { get; init; } = [];

        public IReadOnlyList<string> SelectedAddOns { get; init; } = [];
    }
}
