using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace QuareFen.Wpf.Controls.Animations
{
    /// <summary>
    /// The easing curves of the suite's animations.
    /// </summary>
    public static class Easings
    {
        /// <summary>A quick start that slows into place (the tab strip's slide).</summary>
        public static readonly IEasingFunction SlideUp1 = new CubicEase { EasingMode = EasingMode.EaseOut };
    }

    /// <summary>
    /// Starts an animation built step by step: AnimationExtensions.Create().Animate(element).MoveX(…)….PlayIfPossible(owner).
    /// </summary>
    public static class AnimationExtensions
    {
        public static AnimationBuilder Create()
        {
            return new AnimationBuilder();
        }
    }

    /// <summary>
    /// A move of one element along X or Y through its TranslateTransform, from a start offset to an end offset.
    /// </summary>
    public class AnimationBuilder
    {
        private UIElement target;
        private DependencyProperty property;
        private double to;
        private double from;
        private TimeSpan duration;
        private TimeSpan delay;
        private IEasingFunction easing;
        private Action completed;

        public AnimationBuilder Animate(UIElement element)
        {
            target = element;
            return this;
        }

        /// <summary>Gives the element a TranslateTransform to move unless it has one.</summary>
        public AnimationBuilder EnsureDefaultTransforms()
        {
            if (!(target.RenderTransform is TranslateTransform))
            {
                target.RenderTransform = new TranslateTransform();
            }

            return this;
        }

        public AnimationBuilder MoveX(double to, double from, double seconds, double delaySeconds)
        {
            return Move(TranslateTransform.XProperty, to, from, seconds, delaySeconds);
        }

        public AnimationBuilder MoveY(double to, double from, double seconds, double delaySeconds)
        {
            return Move(TranslateTransform.YProperty, to, from, seconds, delaySeconds);
        }

        public AnimationBuilder Easings(IEasingFunction easingFunction)
        {
            easing = easingFunction;
            return this;
        }

        /// <summary>Where the system turns client-area animations off, the move takes no time.</summary>
        public AnimationBuilder AdjustSpeed()
        {
            if (!SystemParameters.ClientAreaAnimation)
            {
                duration = TimeSpan.Zero;
                delay = TimeSpan.Zero;
            }

            return this;
        }

        public AnimationBuilder OnComplete(Action action)
        {
            completed = action;
            return this;
        }

        /// <summary>
        /// Plays the move while owner is loaded; otherwise (or with nothing to move) puts the element at the end
        /// offset at once. Either way the completion action runs once the element stands there.
        /// </summary>
        public void PlayIfPossible(FrameworkElement owner)
        {
            if (!(target?.RenderTransform is TranslateTransform transform) || property == null)
            {
                completed?.Invoke();
                return;
            }

            if (owner == null || !owner.IsLoaded || duration == TimeSpan.Zero)
            {
                transform.BeginAnimation(property, null);
                transform.SetValue(property, to);
                completed?.Invoke();
                return;
            }

            var animation = new DoubleAnimation(from, to, new Duration(duration))
            {
                BeginTime = delay,
                EasingFunction = easing,
                FillBehavior = FillBehavior.Stop
            };
            animation.Completed += (s, e) =>
            {
                transform.SetValue(property, to);
                completed?.Invoke();
            };
            transform.SetValue(property, from);
            transform.BeginAnimation(property, animation, HandoffBehavior.SnapshotAndReplace);
        }

        private AnimationBuilder Move(DependencyProperty translateProperty, double toValue, double fromValue, double seconds, double delaySeconds)
        {
            property = translateProperty;
            to = toValue;
            from = fromValue;
            duration = TimeSpan.FromSeconds(seconds);
            delay = TimeSpan.FromSeconds(delaySeconds);
            return this;
        }
    }
}
