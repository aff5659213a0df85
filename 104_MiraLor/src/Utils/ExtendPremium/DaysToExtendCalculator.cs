/*
 * Converts the unused days of a subscription being cancelled into days of another subscription.
 * The cancelled plan's daily price times the remaining days gives a money value. That value is
 * divided by the other plan's daily price and rounded to whole days, and the result carries both
 * numbers.
 */
using System;

namespace MiraLor.Utils.ExtendPremium
{
    public class DaysToExtendCalculator
    {
        public DaysToExtendInfo Calculate(
            int subscriptionToExtendDuration,
            double subscriptionToExtendPrice,
            int subscriptionToCancelDuration,
            double subscriptionToCancelPrice,
            int remainingDays)
        {
            int daysToExtend;
            double remainingMoney;

            double subscriptionToExtendPricePerDay = subscriptionToExtendPrice / subscriptionToExtendDuration;
            double subscriptionToCancelPricePerDay = subscriptionToCancelPrice / subscriptionToCancelDuration;
            remainingMoney = subscriptionToCancelPricePerDay * remainingDays;

            // A free target plan keeps the day count unchanged, and a free cancelled plan yields
            // zero days.
            if (subscriptionToExtendPricePerDay == 0)
                daysToExtend = remainingDays;
            else if (subscriptionToCancelPricePerDay == 0)
                daysToExtend = 0;
            else
                daysToExtend = (int)Math.Round(remainingMoney / subscriptionToExtendPricePerDay, MidpointRounding.AwayFromZero);

            return new DaysToExtendInfo(daysToExtend, remainingMoney);
        }
    }

    public class DaysToExtendInfo
    {
        public DaysToExtendInfo(int daysToExtend, double remainingMoney)
        {
            Days = daysToExtend;
            RemainingMoney = remainingMoney;
        }

        public int Days { get; }

        public double RemainingMoney { get; set; }
    }
}
