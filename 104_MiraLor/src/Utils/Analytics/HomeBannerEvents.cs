/*
 * Home banner analytics names; the member names differ from the impression and click strings they
 * hold.
 */
namespace MiraLor.Utils.Analytics;

public static class HomeBannerEvents
{
    public const string homebanner_shown = "home_banner_impression";
    public const string homebanner_clicked = "home_banner_click";
}
