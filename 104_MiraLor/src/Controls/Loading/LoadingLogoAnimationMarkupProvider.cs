/*
 * A markup extension that lets XAML use the loading animation Uri chosen by
 * LoadingLogoAnimationProvider.
 */
using System;
using System.Windows.Markup;

namespace MiraLor.Controls.Loading
{
    public class LoadingLogoAnimationMarkupProvider : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new LoadingLogoAnimationProvider().Get();
        }
    }
}
