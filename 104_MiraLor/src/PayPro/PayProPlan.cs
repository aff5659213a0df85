/*
 * Plan with the PayPro product id that the checkout service sets.
 */
using MiraLor.WebServices;

namespace MiraLor.PayPro
{
    public class PayProPlan : Plan
    {
        public PayProPlan()
        {
        }

        public int PayProInAppId { get; set; }
    }
}
