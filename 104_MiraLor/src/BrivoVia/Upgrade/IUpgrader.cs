/*
 * Declares asynchronous upgrade flows: upgrading, extending, buying an add-on and showing premium
 * offers, plus a premium command. Each flow takes the source that was clicked and GA4 user-flow
 * data.
 */
using MiraLor.Utils.Analytics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.BrivoVia.Upgrade
{
public interface IUpgrader
{
    ICommand GoPremiumCommand { get; }

    Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData, CartRedirectParams cartRedirectParams);
    Task Extend(string clickedBy, GA4UserFlowData userFlowData);
    Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData);
    Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData);
}
}
