/*
 * Gives rating services a shared audience check based on the application's mode.
 */
using MiraLor.AppMode;
using OfficeSuite.TagManager.RateUs;
using System;

namespace MiraLor.RateService
{
    public abstract class RateProductServiceBase : IRateProductService
    {
        protected readonly IApplicationMode applicationMode;

        protected RateProductServiceBase(IApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode ?? throw new ArgumentNullException(nameof(applicationMode));
        }

        public abstract bool ShouldRateProduct();

        /// <summary>
        /// Premium targets only premium mode and Free only free mode; any other customer type
        /// matches everyone.
        /// </summary>
        protected bool IsRateApplicableForCurrentUser(CustomerType customerType)
        {
            if (customerType == CustomerType.Premium)
            {
                return applicationMode.IsPremium;
            }

            if (customerType == CustomerType.Free)
            {
                return applicationMode.IsFree;
            }

            return true;
        }
    }
}
