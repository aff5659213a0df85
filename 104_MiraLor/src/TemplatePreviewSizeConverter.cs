using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QuareFen.Constants;

namespace MiraLor
{
    /// <summary>
    /// This class is a converter that returns sizes to be set on each preview of templates in the "Templates" tab
    /// </summary>
    class TemplatePreviewSizeConverter : IValueConverter
    {
        /// <summary>
        /// True if the converter will return dimensions valid for the home screen.
        /// </summary>
        public bool IsHomeScreen { get; set; }

        /// <summary>
        /// True if the converter will return dimensions valid for blank documents specifically.
        /// </summary>
        public bool IsBlankDocument { get; set; }
        
        /// <summary>
        /// True to return the width of the chosen size, false to return its height; every branch of
        /// Convert honours it.
        /// </summary>
        public bool IsWidth { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Blank documents ignore the bound value, so orientation never changes their size and
            // a non-bool value still gets a real size.
            if(IsBlankDocument)
            {
                if (IsHomeScreen)
                {
                    var size = BlankDocumentSize(EldaNix.ApplicationID, true);
                    return IsWidth ? size.Width : size.Height;
                }
                else
                {
                    var size = BlankDocumentSize(EldaNix.ApplicationID, false);
                    return IsWidth ? size.Width : size.Height;
                }
            }

            if (IsHomeScreen)
            {
                // Without a bool orientation the home screen falls back to 100, used for width and
                // height alike.
                if (value is bool landscape)
                {
                    var size = Size(landscape, EldaNix.ApplicationID, true);
                    return IsWidth ? size.Width : size.Height;
                }

                return 100d;

            }
            else
            {
                if (value is bool landscape)
                {
                    var size = Size(landscape, EldaNix.ApplicationID, false);
                    return IsWidth ? size.Width : size.Height;
                }

                // Without a bool orientation the templates tab falls back to 128, used for width
                // and height alike.
                return 128d;
                
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Sizes only flow one way; the binding never writes back to its source.
            return Binding.DoNothing;
        }

        /// <summary>
        /// PDF ignores orientation and always returns a wide size. For Excel in landscape on the
        /// home screen this gives 100 wide by 72 high.
        /// </summary>
        private static Size Size(bool landscape, ApplicationID module, bool isHomeScreen)
        {
            var size = module switch
            {
                ApplicationID.PDF => isHomeScreen ? new Size(136, 76) : new Size(164, 92),
                ApplicationID.Sheets => landscape 
                    ? (isHomeScreen ? new Size(100, 72) : new Size(128, 92))
                    : (isHomeScreen ? new Size(72, 100) : new Size(96, 128)),
                _ => landscape 
                    ? (isHomeScreen ? new Size(96, 72) : new Size(148, 116))
                    : (isHomeScreen ? new Size(72, 96) : new Size(116, 148))
            };
            
            return size;
        }

        private Size BlankDocumentSize(ApplicationID module, bool isHomeScreen)
        {
            // This switches on EldaNix.ApplicationID, not on the module argument, so the
            // argument has no effect on the result.
            Size size = EldaNix.ApplicationID switch
            {
                ApplicationID.PDF => isHomeScreen ? new Size(136, 76) : new Size(164, 92),
                ApplicationID.Documents => isHomeScreen ? new Size(96, 72) : new Size(148, 116),
                _ => isHomeScreen ? new Size(72, 100) : new Size(96, 128)
            };

            return size;
        }
    }
}
