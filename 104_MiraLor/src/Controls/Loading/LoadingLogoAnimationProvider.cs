using QuareFen.Wpf.ResourceResolution;
using QuareFen.Wpf.Themes;
using MiraLor.Utils.Products;
using System;

namespace MiraLor.Controls.Loading
{
    public class LoadingLogoAnimationProvider
    {
        /// <summary>
        /// Product checks come before the theme, so the PDF editor and TelreZo always get their
        /// own animation whatever the theme.
        /// </summary>
        public Uri Get()
        {
            string loadingLogoName;
            if (ProductIdentifier.IsPdfEditor)
            {
                loadingLogoName = "PDF-ExtraLoadingLogoAnimation";
            }
            else if (ProductIdentifier.IsTelreZo)
            {
                loadingLogoName = "TelreZoLoaderAnimation";
            }
            else if (ApplicationThemeManager.ApplicationTheme == QuareFen.Wpf.Themes.ApplicationTheme.Light)
            {
                loadingLogoName = "LoadingLogoAnimation";
            }
            else
            {
                loadingLogoName = "DarkLoadingLogoAnimation";
            }

            return DpiAwareImageTools.GetImageSourceUri(loadingLogoName, "gif");
        }
    }
}
