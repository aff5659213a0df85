using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Threading;
using QuareFen.Wpf.ResourceResolution;

namespace MiraLor
{
    /// <summary>
    /// Converts the image source filename (e.g. "save_s")
    /// to a BitmapImage object that will be used for preview.
    /// </summary>
    public class StringToImageSourceConverter : Utils.ValueConverters.BaseValueConverter
    {
        /// <summary>
        /// The default extension that will be used
        /// to get the image from the filename.
        /// </summary>
        private const string DefaultExtension = ".png";

        /// <summary>
        /// The prefix that will be prepended for RTL flow directions.
        /// </summary>
        private const string PostfixRTL = "RTL";

        /// <summary>
        /// True if the FlowDirection property is set manually, otherwise false.
        /// </summary>
        private bool isFlowDirectionOverriden;

        /// <summary>
        /// The value that will be used for FlowDirection for RTL support.
        /// </summary>
        private FlowDirection flowDirection;

        /// <summary>
        /// The lazy object that holds the application FlowDirection.
        /// </summary>
        private static readonly Lazy<FlowDirection> appFlowDirectionLazy =
            new Lazy<FlowDirection>(() => (FlowDirection)System.Windows.Application.Current.Resources["FlowDirection"],
                  LazyThreadSafetyMode.None);

        /// <summary>
        /// True to prefix the image name with "RTL" for right-to-left flow directions.
        /// </summary>
        public bool IsRTLEnabled { get; set; }

        /// <summary>
        /// Flow Direction assets images based on RTL variable.
        /// </summary>
        public FlowDirection FlowDirection 
        { 
            // Until the setter runs, the value is read from the application resource
            // "FlowDirection" once and cached for every instance, so later changes to that
            // resource are not seen.
            get { return isFlowDirectionOverriden ? flowDirection : appFlowDirectionLazy.Value; }
            set
            {
                flowDirection = value;
                // Once set, this instance ignores the application value, even if the assigned
                // value equals it.
                isFlowDirectionOverriden = true;
            }
        }

        /// <summary>
        /// Converts the image source filename to a BitmapImage object
        /// that will be used for preview.
        /// </summary>
        /// <param name="value">The filename without extension.</param>
        /// <param name="targetType">The target Type of the image.</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>BitmapImage</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage image = null;

            // Values that are not strings, including null, give a null image rather than
            // DoNothing.
            string filename = value as string;
            if (filename != null)
            {
                if (IsRTLEnabled)
                {
                    // Despite the constant's name, "RTL" goes in front: with RightToLeft, "save_s"
                    // becomes "RTLsave_s.png", with LeftToRight it stays "save_s.png".
                    filename = (FlowDirection == FlowDirection.LeftToRight ? string.Empty : PostfixRTL) + filename + DefaultExtension;
                }
                else
                {
                    filename = filename + DefaultExtension;
                }
                image = DpiAwareImageTools.LoadImageWithExtension(filename);
            }
            return image;
        }
    }
}
