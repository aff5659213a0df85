/*
 * Declares a single asynchronous operation that renews the subscription; callers await the Task it
 * returns.
 */
using System.Threading.Tasks;

namespace MiraLor.AppMode
{
    public interface ISubscriptionRenew
    {
        Task RenewSubscription();
    }
}
