/*
 * Static watermark settings shared by every WatermarkView: a typeface, a text chosen by interface
 * language and product, an opacity as a 0 to 255 byte, and an icon present only when
 * ProductIdentifier.IsPdfEditor is true.
 */
using System.Windows.Media.Imaging;

namespace PDFCommon.Controls
{
    public partial class WatermarkView
    {
        /// <summary>
        /// Each read creates a new Typeface.
        /// </summary>
        public static global::System.Windows.Media.Typeface WatermarkFont
        {
            get { return new System.Windows.Media.Typeface("Segoe UI regular");}
        }

        public static string WatermarkText
        {
            get
            {
                // For these two language codes the text is a fixed string, not a localized
                // resource; other languages read a localized key chosen by IsPdfEditor.
                if (OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code == "ar-EG" || OfficeSuite.Localization.FourLetterLanguageProvider.Instance.Code == "he-IL")
                {
                    if (MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor)
                    {
                        return "Printed with PDF Extra";
                    }
                    else
                    {
                        return "Printed with\nOfficeSuite";
                    }
                }
                if (MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor)
                {
                    return OfficeSuite.Localization.LocalizersRegistry.Localize("PDFExtraPrintWatermark");
                }
                else
                {
                    return OfficeSuite.Localization.LocalizersRegistry.Localize("PrintWatermark");
                }
            }
        }

        public static byte WatermarkOpacity
        {
            get
            {
                //Opacity for editor = 40%;
                //Opacity for regular = 13.3%;
                return MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor ? (byte)102 : (byte)34;
            }
        }

        /// <summary>
        /// Loaded and frozen on the first read where IsPdfEditor is true, then cached. While
        /// IsPdfEditor is false it stays null, which makes OnRender take the text-only path.
        /// Freezing makes the bitmap read-only so it can be shared across threads.
        /// </summary>
        private static BitmapSource mIcon = null;
        public static BitmapSource WatermarkIcon
        {
            get 
            {
                if (mIcon == null && MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor)
                {
                    mIcon = MiraLor.DpiAwareImageTools.LoadImageWithExtension("PDFExtraWatermark.png");
                    mIcon.Freeze();
                }
                return mIcon;
            }
        }
    }
}
