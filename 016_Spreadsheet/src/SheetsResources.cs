/*
 * Turns vector icons from a XAML resource dictionary into frozen, DPI-scaled bitmaps themed light
 * or dark, and keeps them in a name-keyed cache. CacheLibraryImages resets the loaded dictionaries
 * and rebuilds the whole cache. LibImage and FilterArrowImage only read that cache and throw for a
 * key it lacks, so the rebuild must run first. The image dictionary and color resources load on
 * first use and are shared across conversions.
 */
using QuareFen.Wpf.Themes;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls.Themes;

namespace Spreadsheet
{
    internal static partial class SheetsResources
    {
        static bool _isDark = false;
        static Dictionary<string, BitmapSource> _libImages = new Dictionary<string, BitmapSource>();

        /// <summary>
        /// Color resources are built once per rebuild from _isDark and merged into each Image
        /// before rendering; the pixel size is the drawing's rounded width and height, scaled by
        /// the current DPI factor.
        /// </summary>
        static BitmapSource ConvertImage(string key)
        {
            Image img = new Image();
            if (_xamlColors == null)
            {
                var theme = _isDark ? ApplicationTheme.Dark : ApplicationTheme.Light;
                _xamlColors = ThemesResources.CreateThemeColorResources(
                    theme,
                    MiraLor.Themes.IconSetThemeColors.GetThemeColors(theme));
            }
            img.Source = XamlImages[key] as DrawingImage;
            img.Resources.MergedDictionaries.Add(_xamlColors);

            BitmapSource bitmapSource = ConvertImageToBitmapImage(
              img,
              (int)Math.Round(img.Source.Width),
              (int)Math.Round(img.Source.Height),
              QuareFen.Wpf.Utils.UIHelper.GetCurrentDPIScaleFactor());
            // Freezing makes the cached bitmap immutable, so one shared instance can be used from
            // any thread.
            bitmapSource.Freeze();
            return bitmapSource;
        }

        internal static BitmapSource FilterArrowImage { get => LibImage("filterIndicator"); }

        internal static void CacheLibraryImages(bool isLibDark)
        {
            _isDark = isLibDark;

            // Both dictionaries are dropped so ConvertImage reloads them and builds colors for the
            // new theme; clearing the cache keeps the Add calls from throwing on existing keys.
            _xamlImages = null;
            _xamlColors = null;

            _libImages.Clear();

            _libImages.Add("comment_indicator", ConvertImage("comment_indicator"));
            _libImages.Add("filterAscending", ConvertImage("filterAscending"));
            _libImages.Add("filterAscendingSet", ConvertImage("filterAscendingSet"));
            _libImages.Add("filterDescending", ConvertImage("filterDescending"));
            _libImages.Add("filterDescendingSet", ConvertImage("filterDescendingSet"));
            _libImages.Add("filterIndicator", ConvertImage("filterIndicator"));
            _libImages.Add("filterIndicatorSet", ConvertImage("filterIndicatorSet"));
            _libImages.Add("hidden", ConvertImage("hidden"));
            _libImages.Add("HintinSheet", ConvertImage("HintinSheet"));
        }

        #region Image Resources
        static ResourceDictionary _xamlImages;
        internal static ResourceDictionary XamlImages
        {
            get
            {
                if (_xamlImages == null)
                {
                    if (_xamlImages == null)
                    {
                        _xamlImages = new ResourceDictionary()
                        {
                            Source = new Uri("pack://application:,,,/Images/XAML/TaldeTraXamlImages.xaml")
                        };
                    }
                }
                return _xamlImages;
            }
        }

        static ResourceDictionary _xamlColors;

        internal static BitmapSource LibImage(string key)
        {
            BitmapSource bitmapSource;
            if (_libImages.TryGetValue(key, out bitmapSource))
            {
                return bitmapSource;
            }

            // An unknown key throws, with the key as the exception message.
            throw new Exception(key);
        }

        internal static void OnThemeChanged()
        {
            // Only the image dictionary is dropped; cached bitmaps and colors stay until
            // CacheLibraryImages runs again.
            _xamlImages = null;
        }

        #endregion
    }
}
