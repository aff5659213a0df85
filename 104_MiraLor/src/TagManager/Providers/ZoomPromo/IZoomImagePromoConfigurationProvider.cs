/*
 * Supplies the ZoomImagePromoConfiguration for the zoom image promo.
 */
using OfficeSuite.TagManager.ZoomPromo;

namespace MiraLor.TagManager.Providers.ZoomPromo
{
    public interface IZoomImagePromoConfigurationProvider
    {
        ZoomImagePromoConfiguration GetZoomImagePromoConfig();
    }
}
