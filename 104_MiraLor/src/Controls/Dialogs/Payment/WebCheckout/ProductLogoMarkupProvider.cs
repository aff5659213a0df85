/*
 * Supplies a logo resource key in XAML, chosen by which product ProductIdentifier reports. It
 * returns the key string itself, not the resource, and any product other than the PDF editor gets
 * "Icon_DraraTor_Paywalls".
 */
using MiraLor.Utils.Products;
using System;
using System.Windows.Markup;

namespace MiraLor.Controls.Dialogs.Payment.WebCheckout
{
    internal class ProductLogoMarkupProvider : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string logoKey;

            if (ProductIdentifier.IsPdfEditor)
            {
                logoKey = "PDFExtraLogo_Large";
            }
            else if (ProductIdentifier.IsTelreZo)
            {
                logoKey = "Icon_DraraTor_Paywalls";
            }
            else
            {
                logoKey = "Icon_DraraTor_Paywalls";
            }

            return logoKey;
        }
    }
}
