/*
 * Abstracts how callers obtain the in-app billing configuration object.
 */
using OfficeSuite.TagManager.InAppBilling;

namespace MiraLor.Controls.Dialogs.Payment
{
    public interface IInAppBillingConfigProvider
    {
        InAppBillingConfiguration GetInAppBillingConfig();
    }
}
