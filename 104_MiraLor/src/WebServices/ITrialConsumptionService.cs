using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.WebServices
{
    /// <summary>
    /// Asks the server whether the trial is already used on a device.
    /// </summary>
    public interface ITrialConsumptionService
    {
        /// <summary>
        /// Returns a dictionary telling for each inAppId whether its trial is consumed
        /// </summary>
        Task<Dictionary<string, bool>> IsTrialConsumed(string deviceId, IEnumerable<string> inApps);
    }
}
