/*
 * Purchase and premium-prompt event names, from the hint being shown, through the four premium
 * screen steps, to purchase success.
 */
namespace MiraLor.Utils.Analytics
{
    public static class PurchaseEvents
    {
        public const string purchase_success = "purchase_success";
        public const string premium_hint_shown = "premium_hint_shown";
        public const string premium_hint_clicked = "premium_hint_clicked";
        public const string premium_shown_step1 = "premium_shown_step1";
        public const string premium_shown_step2 = "premium_shown_step2";
        public const string premium_shown_step3 = "premium_shown_step3";
        public const string premium_shown_step4 = "premium_shown_step4";
        public const string premium_clicked = "premium_clicked";

        /// <summary>
        /// Client-side names split by kind of purchase: trial start, subscription without trial and
        /// one-time purchase, plus order completion.
        /// </summary>
        public const string start_trial_client = "start_trial_client";
        public const string subscribe_no_trial_client = "subscribe_no_trial_client";
        public const string one_time_purchase_client = "one_time_purchase_client";
        public const string purchase_order_complete = "purchase_order_complete";

    }
}
