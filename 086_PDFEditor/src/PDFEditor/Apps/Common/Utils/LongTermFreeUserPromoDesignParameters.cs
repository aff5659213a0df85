/*
 * Chooses the title, subtitle, illustration and background gradient for the long-term free user
 * promo from a LongTermFreeUserPromoState and from whether it appears in a dialog. oldest and
 * older each have their own resources, and every other state, including old and noPromo, takes the
 * last branch. Strings come from LocalizersRegistry and images from DpiAwareImageTools, and the
 * resource names differ between dialog and non-dialog use.
 */
using MiraLor;
using System.Windows.Media;
using OfficeSuite.Localization;

namespace PDFEditor.Apps.Common.Utils
{
    public class LongTermFreeUserPromoDesignParameters
	{
        public LongTermFreeUserPromoDesignParameters(LongTermFreeUserPromoState state, bool isDialog)
        {
            if (state == LongTermFreeUserPromoState.oldest)
            {
                Title = LocalizersRegistry.Localize(isDialog? "LongTermFreeUsersPromoTitle3Dialog" : "LongTermFreeUsersPromoTitle3");
                // Only the non-dialog subtitle is a format template and is filled with 50; the
                // dialog subtitle is used as localized.
                SubTitle = isDialog
	                ? LocalizersRegistry.Localize("LongTermFreeUsersPromoSubTitle3Dialog")
	                : string.Format(LocalizersRegistry.Localize("LongTermFreeUsersPromoSubTitle3"),
		                50);
                ImageSource =
	                DpiAwareImageTools.LoadImage(isDialog ? "ImagePromoLongTermFreeUsersImage3" :"IllustrationLongTermFreeUsers3");
                // The final 0 is the gradient angle in degrees, so the first colour starts at the
                // left and blends into the second at the right.
                Background = new LinearGradientBrush(
										(Color)ColorConverter.ConvertFromString("#FDDBDB"),
										(Color)ColorConverter.ConvertFromString("#FFF4E2"),
                    0);
            }
            else if (state == LongTermFreeUserPromoState.older)
            {
                Title = LocalizersRegistry.Localize(isDialog? "LongTermFreeUsersPromoTitle2Dialog" : "LongTermFreeUsersPromoTitle2");
                SubTitle = isDialog
	                ? LocalizersRegistry.Localize("LongTermFreeUsersPromoSubTitle2Dialog")
	                : string.Format(LocalizersRegistry.Localize("LongTermFreeUsersPromoSubTitle2"),
		                50);
                ImageSource =
                    DpiAwareImageTools.LoadImage(isDialog ? "ImagePromoLongTermFreeUsersImage2" :"IllustrationLongTermFreeUsers2");
                Background = new LinearGradientBrush(
										(Color)ColorConverter.ConvertFromString("#F1F0FF"),
										(Color)ColorConverter.ConvertFromString("#FFF3E1"),
                    0);
            }
            else
            {
                // In this branch the title is the template, filled with 30 in both modes, and the
                // subtitle is plain text.
                Title = string.Format(LocalizersRegistry.Localize(isDialog ? "LongTermFreeUsersPromoTitle1Dialog" : "LongTermFreeUsersPromoTitle1"), 30);
                SubTitle = LocalizersRegistry.Localize(isDialog ? "LongTermFreeUsersPromoSubTitle1Dialog" : "LongTermFreeUsersPromoSubTitle1");
                ImageSource =
                    DpiAwareImageTools.LoadImage(isDialog ? "ImagePromoLongTermFreeUsersImage1" :"IllustrationLongTermFreeUsers1");
                Background = new LinearGradientBrush(
										(Color)ColorConverter.ConvertFromString("#DCF2FF"),
										(Color)ColorConverter.ConvertFromString("#F1F0FF"),
                    0);
            }
        }
		public string Title { get; }
		public string SubTitle { get; }
		public ImageSource ImageSource { get; }
		public Brush Background { get; }
    }
}
