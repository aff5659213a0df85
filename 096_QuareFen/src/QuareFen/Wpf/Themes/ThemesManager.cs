using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace QuareFen.Wpf.Themes
{
    /// <summary>
    /// Attached properties that carry the applied theme down the element tree and give an element the handler
    /// that reloads its own theme dictionaries whenever ApplicationThemeManager applies a theme.
    /// </summary>
    public static class ThemesManager
    {
        public static readonly DependencyProperty ApplicationCurrentThemeProperty = DependencyProperty.RegisterAttached(
            "ApplicationCurrentTheme", typeof(ApplicationTheme), typeof(ThemesManager),
            new FrameworkPropertyMetadata(ApplicationTheme.Light, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ApplicationThemeChangeHandlerProperty = DependencyProperty.RegisterAttached(
            "ApplicationThemeChangeHandler", typeof(IThemeChangeHandler), typeof(ThemesManager),
            new PropertyMetadata(null, OnApplicationThemeChangeHandlerChanged));

        private static readonly List<WeakReference<FrameworkElement>> HandledElements = new List<WeakReference<FrameworkElement>>();

        static ThemesManager()
        {
            ApplicationThemeManager.ApplicationThemeApplied += OnApplicationThemeApplied;
        }

        public static ApplicationTheme GetApplicationCurrentTheme(DependencyObject element)
        {
            return (ApplicationTheme)element.GetValue(ApplicationCurrentThemeProperty);
        }

        public static void SetApplicationCurrentTheme(DependencyObject element, ApplicationTheme value)
        {
            element.SetValue(ApplicationCurrentThemeProperty, value);
        }

        public static IThemeChangeHandler GetApplicationThemeChangeHandler(DependencyObject element)
        {
            return (IThemeChangeHandler)element.GetValue(ApplicationThemeChangeHandlerProperty);
        }

        public static void SetApplicationThemeChangeHandler(DependencyObject element, IThemeChangeHandler value)
        {
            element.SetValue(ApplicationThemeChangeHandlerProperty, value);
        }

        private static void OnApplicationThemeChangeHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element && e.NewValue is IThemeChangeHandler handler)
            {
                HandledElements.RemoveAll(reference => !reference.TryGetTarget(out FrameworkElement target) || target == element);
                HandledElements.Add(new WeakReference<FrameworkElement>(element));
                handler.OnThemeChanged(element);
            }
        }

        private static void OnApplicationThemeApplied(object sender, ApplicationThemeAppliedEventArgs e)
        {
            foreach (Window window in Application.Current?.Windows.OfType<Window>() ?? Enumerable.Empty<Window>())
            {
                SetApplicationCurrentTheme(window, e.ApplicationTheme);
            }

            HandledElements.RemoveAll(reference => !reference.TryGetTarget(out _));
            foreach (WeakReference<FrameworkElement> reference in HandledElements.ToList())
            {
                if (reference.TryGetTarget(out FrameworkElement element))
                {
                    GetApplicationThemeChangeHandler(element)?.OnThemeChanged(element);
                }
            }
        }
    }
}
