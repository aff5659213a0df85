/*
 * Converts a plan, given either as an OfficeSuitePricingPlan value or as a type string, into a hex
 * color string for binding. Unmatched enum values, unknown strings and any other input return
 * Binding.DoNothing, so the bound target keeps its current value.
 */
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;

public class PlanIdToBrushConverter : BaseValueConverter
{
    /// <summary>
    /// The colors are returned as hex strings, not Brush objects.
    /// </summary>
    const string PersonalPlanBrush = "#47c285";
    const string FamilyPlanBrush = "#ef724c";
    const string HomeAndBusinessPlanBrush = "#13999e";
    const string PremiumBrush = "#22a66a"; 
    const string StandardBrush = "#12a4a9";

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
       
        if (value is OfficeSuitePricingPlan pricingPlanId)
        {
            switch (pricingPlanId)
            {
                // For the enum form, personal and ultimate share one color.
                case OfficeSuitePricingPlan.personal:
                case OfficeSuitePricingPlan.ultimate:
                    return PersonalPlanBrush;
                case OfficeSuitePricingPlan.family:
                    return FamilyPlanBrush;
                case OfficeSuitePricingPlan.home:
                    return HomeAndBusinessPlanBrush;
                case OfficeSuitePricingPlan.premium:
                    return PremiumBrush;
                case OfficeSuitePricingPlan.standard:
                    return StandardBrush;
                // Unlisted enum values fall through to Binding.DoNothing.
                default:
                    break;
            }
        }
        else if (value is string type)
        {
            if (type == "Personal")
            {
                return PersonalPlanBrush;
            }

            if (type == "Family")
            {
                return FamilyPlanBrush;
            }

            if (type == "HomeAndBusiness")
            {
                return HomeAndBusinessPlanBrush;
            }

            if (type == "Standard")
            {
                return StandardBrush;
            }

            if (type == "Premium" || type == "Ultimate")
            {
                return PremiumBrush;
            }
        }

        // Reached for null, for unmatched values and for any other input type.
        return Binding.DoNothing;
    }
}
