/*
 * Asynchronously fetches PayPro plans for the given in-app ids and language, returned in a
 * string-keyed dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.PayPro
{
    public interface IPayProCheckoutService
    {
        Task<Dictionary<string, PayProPlan>> GetPlans(IEnumerable<string> inApps, string language);
    }
}
