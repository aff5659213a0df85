/*
 * Turns the string-valued JSON promo fields into a PersonalPromoConfiguration, parsing the
 * percentage and the day list as integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.TagManager.PersonalPromo
{
    public class JsonConfigToPersonalPromoConfigurationConverter
    {
        public PersonalPromoConfiguration Convert(PersonalPromoJsonConfig config)
        {
            // A value such as "20%" makes int.Parse throw, and that fails the whole conversion.
            var personalPromoConfiguration = new PersonalPromoConfiguration(
                isEnabled: config.IsEnabled,
                discountCode: config.DiscountCode,
                discountPercentage: int.Parse(config.DiscountPercentage),
                promotionalDays: this.ParsePromotionalDays(config.PromotionalDays));

            return personalPromoConfiguration;
        }

        private IEnumerable<int> ParsePromotionalDays(string promotionalDays)
        {
            // Spaces and commas both split the text, empty pieces are dropped, and the days are
            // sorted with duplicates kept, so "7, 3 ,1,3" gives 1, 3, 3, 7.
            var promotionalDaysAsIntegers = promotionalDays.Split([" ", ","], StringSplitOptions.RemoveEmptyEntries)
                .Select(int.Parse)
                .OrderBy(x => x)
                .ToList();

            return promotionalDaysAsIntegers;
        }
    }
}
