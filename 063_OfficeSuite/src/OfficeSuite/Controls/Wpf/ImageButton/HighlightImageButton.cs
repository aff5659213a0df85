/*
 * Defines an image button that adds settings for highlighted matches, a highlight background and
 * foreground brush, and a highlight font weight. Each setting is a dependency property with a
 * plain get/set wrapper, so styles, templates and bindings can set or read it. Nothing in this
 * class reads the values. It gets all of its image, text and state behaviour from ImageButton.
 */
using System.Windows;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf.Models;

namespace OfficeSuite.Controls.Wpf.ImageButton
{
    public class HighlightImageButton : ImageButton
    {
        /// <summary>
        /// Registered with RegisterAttached rather than Register, yet read and written here through
        /// an instance wrapper like the other properties; it has no default value, so it starts as
        /// null.
        /// </summary>
        public static readonly DependencyProperty HighlightMatchesProperty =
            DependencyProperty.RegisterAttached(nameof(HighlightMatches), typeof(HighlightMatches),
                typeof(HighlightImageButton), new FrameworkPropertyMetadata());

        /// <summary>
        /// Defaults to a new transparent SolidColorBrush, so a button that never sets it paints no
        /// visible highlight background.
        /// </summary>
        public static readonly DependencyProperty HighlightBackgroundProperty =
            DependencyProperty.Register(nameof(HighlightBackground), typeof(Brush), typeof(HighlightImageButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        public static readonly DependencyProperty HighlightForegroundProperty =
            DependencyProperty.Register(nameof(HighlightForeground), typeof(Brush), typeof(HighlightImageButton),
                new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// Defaults to FontWeights.Normal, so text keeps normal weight unless a style or binding
        /// sets a heavier one.
        /// </summary>
        public static readonly DependencyProperty HighlightFontWeightProperty =
            DependencyProperty.Register(nameof(HighlightFontWeight), typeof(FontWeight), typeof(HighlightImageButton),
                new FrameworkPropertyMetadata(FontWeights.Normal));

        public HighlightMatches HighlightMatches
        {
            get => (HighlightMatches)GetValue(HighlightMatchesProperty);
            set => SetValue(HighlightMatchesProperty, value);
        }

        public Brush HighlightBackground
        {
            get => (Brush)GetValue(HighlightBackgroundProperty);
            set => SetValue(HighlightBackgroundProperty, value);
        }


        public Brush HighlightForeground
        {
            get => (Brush)GetValue(HighlightForegroundProperty);
            set => SetValue(HighlightForegroundProperty, value);
        }

        public FontWeight HighlightFontWeight
        {
            get => (FontWeight)GetValue(HighlightFontWeightProperty);
            set => SetValue(HighlightFontWeightProperty, value);
        }
    }
}
