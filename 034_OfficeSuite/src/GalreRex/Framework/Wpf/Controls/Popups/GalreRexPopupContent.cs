/*
 * A content control for popups that holds three styling values as dependency properties: a corner
 * radius, a shadow depth and a shadow color. The code here only declares and exposes these values
 * and does not draw a border or shadow itself.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace GalreRex.Framework.Wpf.Controls.Popups
{
    public class GalreRexPopupContent : ContentControl
    {
        /// <summary>
        /// The default radius is 5 on every corner. AffectsMeasure makes any change request a new
        /// measure pass, so layout is redone when the radius changes.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", typeof(CornerRadius), typeof(GalreRexPopupContent),
            new FrameworkPropertyMetadata(new CornerRadius(5,5,5,5), 
                FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The default is 0.0. Unlike CornerRadius, this metadata sets no layout options, so a
        /// change does not request a re-measure.
        /// </summary>
        public static readonly DependencyProperty ShadowDepthProperty = DependencyProperty.Register(
            "ShadowDepth", typeof(double), typeof(GalreRexPopupContent), new PropertyMetadata(0.0));

        /// <summary>
        /// The default is opaque black, because Color.FromRgb sets alpha to 255.
        /// </summary>
        public static readonly DependencyProperty ShadowColorProperty = DependencyProperty.Register(
            "ShadowColor", typeof(Color), typeof(GalreRexPopupContent), new PropertyMetadata(Color.FromRgb(0, 0, 0)));

        /// <summary>
        /// The three wrappers only forward to GetValue and SetValue. Values that come from styles
        /// or bindings do not pass through these setters.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius) GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public double ShadowDepth
        {
            get
            {
                return (double) GetValue(ShadowDepthProperty);
            }
            set
            {
                SetValue(ShadowDepthProperty, value);
            }
        }

        public Color ShadowColor
        {
            get
            {
                return (Color) GetValue(ShadowColorProperty);
            }
            set
            {
                SetValue(ShadowColorProperty, value);
            }
        }
    }
}
