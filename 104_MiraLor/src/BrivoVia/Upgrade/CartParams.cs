/*
 * Holds the inputs for opening an upgrade cart, fixed at construction apart from the init-only
 * add-on fields and the settable redirect params. The first constructor chains to the second with
 * no redirect params and then sets SubscriptionId. The second constructor copies the add-on lists
 * and discount flag from the redirect params when they are present, and it derives Flow when none
 * is given.
 */
namespace MiraLor.BrivoVia.Upgrade;

public class CartParams {
    
    public CartParams(
        string clickedBy,
        string discountCode,
        bool isTrialAvailable,
        string inApp,
        string flow,
        bool isAddOn = false,
        bool shouldSaveCartData = true,
        string? subscriptionId = null)
        : this(clickedBy, discountCode, isTrialAvailable, inApp, flow, null, isAddOn, shouldSaveCartData) {
        // SubscriptionId is set after chaining because only this overload accepts it. Quantity
        // keeps its default of 1 on this path.
        this.SubscriptionId = subscriptionId;
    }

    public CartParams(
        string clickedBy,
        string discountCode,
        bool isTrialAvailable,
        string inApp,
        string flow,
        CartRedirectParams? cartRedirectParams,
        bool isAddOn = false,
        bool shouldSaveCartData = true,
        int quantity = 1) {
        this.ClickedBy = clickedBy;
        this.DiscountCode = discountCode;
        this.IsTrialAvailable = isTrialAvailable;
        this.InApp = inApp;
        this.IsAddOn = isAddOn;
        this.ShouldSaveCartData = shouldSaveCartData;
        this.CartRedirectParams = cartRedirectParams;
        this.Quantity = quantity;
        // Without redirect params, both add-on lists start empty and IgnoresGlobalDiscounts starts
        // false. Callers can still replace these through the init setters.
        this.AddOns = cartRedirectParams?.AddOns ?? [];
        this.SelectedAddOns = cartRedirectParams?.SelectedAddOns ?? [];
        this.IgnoresGlobalDiscounts = cartRedirectParams?.IgnoresGlobalDiscounts ?? false;

        // A null, empty or whitespace flow falls back to a default: "regular" when a trial is
        // available, otherwise "upgrade".
        if (!string.IsNullOrWhiteSpace(flow)) {
            this.Flow = flow;
        } else {
            this.Flow = isTrialAvailable ? "regular" : "upgrade";
        }
    }

    public string ClickedBy { get; }

    public string DiscountCode { get; }

    public bool IsTrialAvailable { get; }

    public string InApp { get; }

    public bool IsAddOn { get; }

    public string Flow { get; }

    public string? SubscriptionId { get; }

    public int Quantity { get; }

    public IReadOnlyList<string> AddOns { get; init; }

    public IReadOnlyList<string> SelectedAddOns { get; init; }

    public bool IgnoresGlobalDiscounts { get; init; }

    public bool ShouldSaveCartData { get; }

    public CartRedirectParams? CartRedirectParams { get; set; }
}
