using OfficeSuite.TagManager.PersonalPromo;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public class PersonalPromoAdmission: IPersonalPromoAdmission
    {
        #region Private fields
        private readonly PersonalPromoConfiguration personalPromoConfiguration;
        #endregion

        public PersonalPromoAdmission(IPersonalPromoConfigProvider personalPromoConfigProvider)
        {
            personalPromoConfiguration = personalPromoConfigProvider.GetPersonalPromoConfig();
        }

        /// <summary>
        /// Re-evaluated on every read; the result is not cached.
        /// </summary>
        public bool HasPersonalPromo => ShouldDisplay();

        public bool ShouldDisplay()
        {
            // All three conditions must hold. A discount code of only whitespace counts as unset.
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
