using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace PDF.Controls.Editing
{
    using Point = System.Windows.Point;

    /// <summary>
    /// The editor of a text block of the page content. Here only its caret helpers, which the
    /// annotations' text editors (TextEditorBase) share with it.
    /// </summary>
    public class TextBlockEditor
    {
        /// <summary>The blinking of caret: its opacity goes off and on every half second, until the storyboard is removed.</summary>
        public static Storyboard CreateCaretStorybord(Line caret)
        {
            var blink = new DoubleAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever, Duration = TimeSpan.FromSeconds(1) };
            blink.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            blink.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            Storyboard.SetTarget(blink, caret);
            Storyboard.SetTargetProperty(blink, new PropertyPath(UIElement.OpacityProperty));
            var storyboard = new Storyboard();
            storyboard.Children.Add(blink);
            return storyboard;
        }

        /// <summary>
        /// The brush of a caret from top to bottom (points of owner): the owner's foreground where
        /// it has one, else black.
        /// </summary>
        public static Brush CreateCaretBrush(FrameworkElement owner, Point top, Point bottom)
        {
            return owner.GetValue(System.Windows.Controls.Control.ForegroundProperty) as Brush ?? Brushes.Black;
        }
    }
}
