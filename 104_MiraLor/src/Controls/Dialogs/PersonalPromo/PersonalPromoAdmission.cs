/*
 * Decides whether a personal promo may be shown by fetching the configuration from the injected
 * provider on every call, so HasPersonalPromo and ShouldDisplay always give the same answer.
 */
using OfficeSuite.TagManager.PersonalPromo;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public class PersonalPromoAdmission: IPersonalPromoAdmission
    {
        #region Private fields
        private readonly IPersonalPromoConfigProvider personalPromoConfigProvider;
        #endregion

        public PersonalPromoAdmission(IPersonalPromoConfigProvider personalPromoConfigProvider)
        {
            this.personalPromoConfigProvider = personalPromoConfigProvider;
        }

        public bool HasPersonalPromo => ShouldDisplay();

        public bool ShouldDisplay()
        {
            var personalPromoConfiguration = personalPromoConfigProvider.GetPersonalPromoConfig();

            // All three checks must hold. Only zero is rejected, so a percentage of 5 or -5
            // passes, while a code of only spaces fails.
            if (personalPromoConfiguration.IsEnabled &&
                personalPromoConfiguration.DiscountPercentage != 0 &&
                !string.IsNullOrWhiteSpace(personalPromoConfiguration.DiscountCode))
            {
                return true;
            }

            return false;
        }
    }
}
