/*
 * Markup extension that gives XAML a WindowProvider for the window hosting the root element of the
 * markup being loaded. When the extension is evaluated, that element may not be in a window yet,
 * so the provider's Window can start as null. It is set again when the root element first raises
 * Loaded. Listeners notified through the provider's PropertyChanged then see the real window.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using OfficeSuite.Framework.Wpf.ViewModels;

namespace OfficeSuite.Framework.Wpf.MarkupExtensions;

[MarkupExtensionReturnType(typeof(WindowProvider))]
public class WindowProviderExtension : MarkupExtension
{
    private FrameworkElement rootObject;
    private WindowProvider windowProvider;

    public override object ProvideValue(IServiceProvider provider)
    {
        // The IProvideValueTarget service object is used as an IRootObjectProvider. The call fails
        // unless that object implements both interfaces.
        if (provider.GetService(typeof(IProvideValueTarget)) is not System.Xaml.IRootObjectProvider rootObjectProvider)
        {
            throw new InvalidOperationException(
                "The WindowProviderExtension extension can't retrieved the IRootObjectProvider service.");
        }

        if (rootObjectProvider.RootObject is not FrameworkElement fe)
        {
            throw new InvalidOperationException(
                "The WindowProviderExtension extension can only be used on a FrameworkElement.");
        }

        rootObject = fe;

        windowProvider = new WindowProvider { Window = Window.GetWindow(fe) };

        rootObject.Loaded += RootObject_Loaded;

        return windowProvider;
    }

    private void RootObject_Loaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribing first means the window is refreshed only on the first Loaded; later Loaded
        // events leave the provider unchanged.
        rootObject.Loaded -= RootObject_Loaded;
        windowProvider.Window = Window.GetWindow(rootObject);
    }
}
