/*
 * String codes for billing periods, matched case-insensitively by BillingPeriodHelper.
 */
namespace MiraLor.Controls.Dialogs.MultiplePlans;


public class BillingPeriodConstants
{
    public const string Monthly= "monthly";

    public const string Yearly= "yearly";

    public const string  OneOff = "oneoff";

    public const string Weekly = "weekly";

}
