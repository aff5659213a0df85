/*
 * XAML markup extension that supplies the current product's display name, working it out again
 * through ProductIdentifier each time it is used.
 */
using System;
using System.Windows.Markup;

namespace MiraLor.Utils.Products.ProductName
{
    internal class CurrentProductNameExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var product = new ProductIdentifier().Identify();
            return product.ProductName;
        }
    }
}
