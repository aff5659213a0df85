/*
 * Contract supplying how many days to wait before showing a banner again.
 */
namespace MiraLor.TagManager.Providers
{
    public interface IPdfExtraBannerConfigProvider
    {
        int GetDaysBeforeRedisplay();
    }
}
